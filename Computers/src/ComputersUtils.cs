/*
 * Opens the computer and group dialogs and the new computer wizard, and deletes groups or
 * computers after a Yes/No prompt. Each entry point first asks IsReadOnly whether the logged-in
 * user may change computers. Edits are stored through a fresh ComputersManager. Every change that
 * is kept sets ConfigMgr.LastEventSourcesChange to the current time.
 */
using System;
using System.Windows.Forms;
using CalvaTro;
using CommonUtils;
using CommonUtils.PropertyPage;
using Computers.Properties;
using selmcrmi;
using selmcrmi.ComputersSettings;

namespace Computers
{
    /// <summary>
    /// The page's dialogs for other parts, which load plcomputers.dll and call these by name
    /// (the monitoring page's target computers): each opens the dialog the page opens and stores
    /// what it stores; saveData is told of a saved group or computer.
    /// </summary>
    public static class ComputersUtils
    {
        /// <summary>
        /// Editing needs both low bits of the "EventSources.Computers" right. For example, a policy
        /// value of 1 gives 1 &amp; 3 = 1, so the user is read-only, while 7 gives 3, so editing is
        /// allowed. A missing framework, or a shared object that is not a UserRightsPolicy, also
        /// makes the user read-only.
        /// </summary>
        private static bool IsReadOnly(IFramework framework)
        {
            UserRightsPolicy rights = framework == null ? null : framework.GetSharedObject("loginUserRightsPolicy") as UserRightsPolicy;
            return rights == null || ((int)rights.GetRightPolicy("EventSources.Computers") & 3) != 3;
        }

        public static void CreateGroups(IFramework framework, PropertyPageBase.SaveDataDelegate saveData)
        {
            // The group has no Id yet, so ShowGroup treats it as new and leaves storing it to the
            // caller's saveData.
            ComputerGroupInfo group = new ComputerGroupInfo { Name = Resources.NewGroup };
            ShowGroup(framework, group, true, saveData);
        }

        public static void EditGroup(IFramework framework, ComputerGroupInfo group, PropertyPageBase.SaveDataDelegate saveData)
        {
            ShowGroup(framework, group, false, saveData);
        }

        private static void ShowGroup(IFramework framework, ComputerGroupInfo group, bool isNew, PropertyPageBase.SaveDataDelegate saveData)
        {
            using (DGroupProperties dialog = new DGroupProperties())
            {
                dialog.Framework = framework;
                dialog.Initialize(isNew, IsReadOnly(framework), group);
                // A new group is stored by the caller's saveData, an edited one here.
                if (!isNew)
                    dialog.SaveData += delegate { new ComputersManager().UpdateGroup(group); };
                // The caller's handler is subscribed after the store handler for an edited group.
                // For a new group it is the only handler that persists anything.
                if (saveData != null)
                    dialog.SaveData += saveData;
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// The new computer wizard for the group; true when computers were added.
        /// </summary>
        public static bool CreateComputer(IFramework framework, Guid groupId)
        {
            using (NewComputerWizard wizard = new NewComputerWizard())
            {
                wizard.GroupId = groupId;
                wizard.IsReadOnly = IsReadOnly(framework);
                // On cancel the method returns false and the change timestamp is left alone.
                if (wizard.ShowDialog() != DialogResult.OK)
                    return false;
                ConfigMgr.LastEventSourcesChange = DateTime.Now;
                // An OK that added no computers still marks the event sources as changed, but the
                // method returns false.
                return wizard.ComputersIds.Count > 0;
            }
        }

        public static void EditComputer(IFramework framework, ComputerInfo computer, PropertyPageBase.SaveDataDelegate saveData)
        {
            // The same manager reads the group here and later stores the computer inside the
            // SaveData closure.
            ComputersManager manager = new ComputersManager();
            ComputerGroupInfo group = manager.GetGroup(computer.GroupId);
            using (DComputerProperties dialog = new DComputerProperties())
            {
                dialog.Framework = framework;
                dialog.Initialize(false, IsReadOnly(framework), computer);
                // true.Equals gives false for a missing or non-bool licence flag, so the feature
                // stays off.
                dialog.IsSyslogsEnable = framework != null && true.Equals(framework.GetSharedObject("licHasSyslog"));
                dialog.IsW3CEnabled = framework != null && true.Equals(framework.GetSharedObject("licHasW3C"));
                // A computer whose group cannot be found is not treated as being under a server
                // profile.
                dialog.IsUnderServerProfile = group != null && group.IsServer;
                dialog.SaveData += delegate(bool isNew, PropertyPageBase sender)
                {
                    manager.UpdateComputer(computer);
                    ConfigMgr.LastEventSourcesChange = DateTime.Now;
                };
                if (saveData != null)
                    dialog.SaveData += saveData;
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Deletes the groups with their computers, after asking.
        /// </summary>
        public static void DeleteComputerGroup(IFramework framework, Guid[] ids)
        {
            // For a read-only user the method returns without prompting. Because of the
            // short-circuit, the question is never shown to them.
            if (IsReadOnly(framework) || MsgBox.Show(Resources.DeleteGroupQuestion, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            ComputersManager manager = new ComputersManager();
            foreach (Guid id in ids)
            {
                ComputerGroupInfo group = manager.GetGroup(id);
                // Ids that no longer resolve are skipped, with no delete and no audit entry.
                if (group == null)
                    continue;
                manager.DeleteGroup(id);
                // The name was read before the delete, so the audit entry can still name the
                // removed group.
                EventsManagerAudit.Audit.LogInfo(Resources.AuditDeleteComputerGroup, group.Name);
            }
            // The timestamp is set even when no id matched or the array was empty.
            ConfigMgr.LastEventSourcesChange = DateTime.Now;
        }

        /// <summary>
        /// Deletes the computers, after asking.
        /// </summary>
        public static void DeleteComputer(IFramework framework, Guid[] ids)
        {
            if (IsReadOnly(framework) || MsgBox.Show(Resources.DeleteComputersQuestion, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            ComputersManager manager = new ComputersManager();
            foreach (Guid id in ids)
            {
                ComputerInfo computer = manager.GetComputerById(id);
                if (computer == null)
                    continue;
                manager.DeleteComputer(id);
                EventsManagerAudit.Audit.LogInfo(Resources.AuditDeleteComputer, computer.Name);
            }
            ConfigMgr.LastEventSourcesChange = DateTime.Now;
        }
    }
}
