using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using CommonUtils;
using ConfigAutoDiscoveryCredentials;
using ConfigUpdater;
using Configurations;
using selmcrmi;
using selmcrmi.Authentication;
using UpdaterLib;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// Drives the modal dialogs a page opens.
    /// </summary>
    static class Dialogs
    {
        /// <summary>
        /// Runs open (which shows a modal dialog) on the UI thread while step handles the open
        /// windows every 100 ms until it returns true; step must close the dialog by then.
        /// </summary>
        public static void Drive(Action open, Func<bool> step)
        {
            Exception failure = null;
            UiThread.Run(() =>
            {
                UiThread.Every(step, ex => failure = ex);
                open();
            });
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        public static Form MessageBox()
        {
            return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
        }

        public static string MessageText(Form box)
        {
            return (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
        }

        /// <summary>
        /// Clicks after the current tick, for a click that opens another modal window.
        /// </summary>
        public static void ClickLater(Form form, string button)
        {
            form.BeginInvoke(new Action(() => UiThread.Find<Button>(form, button).PerformClick()));
        }

        public static RecordingFramework Framework(Rights rights)
        {
            UserRightsPolicy policy = new UserRightsPolicy();
            policy.CreateUserRightsPolicy(rights, Guid.Empty);
            RecordingFramework framework = new RecordingFramework();
            framework.SetSharedObject("loginUserRightsPolicy", policy);
            return framework;
        }
    }

    /// <summary>
    /// The configuration page parts 040-043 in the Configurations tab.
    /// </summary>
    public class ConfigPagesTests
    {
        [Fact]
        public void TheConsoleOpensTheSectionsWithTheLoginsRights()
        {
            string shortName = new Branding().GetProperty("ProductNameShort");
            string[] parts = null;
            Rights rights = Rights.None;
            Exception failure = null;
            UiThread.Run(() =>
            {
                UiThread.Every(() =>
                {
                    Form main = UiThread.Form<Form>(f => f.Text == shortName);
                    Nagware.NWDialog reminder = UiThread.Form<Nagware.NWDialog>();
                    if (reminder != null)
                        UiThread.Find<Button>(reminder, "btnOK").PerformClick();
                    if (main == null || reminder != null)
                        return false;
                    ConfigurationsPage page = UiThread.Find<ConfigurationsPage>(main);
                    parts = new[] { "idConfigADiscovery", "idConfigUpdater" }.Select(id =>
                    {
                        page.SelectPagePart(id);
                        return page.ActivePagePart.GetType().Name;
                    }).ToArray();
                    rights = ((UserRightsPolicy)page.Framework.GetSharedObject("loginUserRightsPolicy")).GetRightPolicy("Options.Audit");
                    ((ToolStripMenuItem)main.MainMenuStrip.Items[0]).DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "E&xit").PerformClick();
                    return true;
                }, ex => failure = ex);
                typeof(esmui.ProductInformation).Assembly.EntryPoint.Invoke(null, null);
            });

            Assert.Null(failure);
            Assert.Equal(new[] { "ConfigADiscoveryCredentialsPage", "UpdaterConfigPage" }, parts);
            Assert.Equal(PolicyStatus.Writable, rights & PolicyStatus.Writable);
        }

        [Fact]
        public void AutoDiscoveryCredentialsRefuseAnEmptyUserAndKeepTheUserAndTheEncryptedPassword()
        {
            ConfigADiscoveryCredentialsPage page = new ConfigADiscoveryCredentialsPage();
            page.Framework = Dialogs.Framework(Rights.Read | Rights.Write);
            string refusal = null;
            bool stayedOpen = false;
            int stage = 0;
            Dialogs.Drive(() => page.OnRequest("test", "select", "properties"), () =>
            {
                DADiscoveryCredentials dialog = UiThread.Form<DADiscoveryCredentials>();
                Form box = Dialogs.MessageBox();
                if (stage == 0 && dialog != null)
                {
                    // Only spaces count as empty.
                    UiThread.Find<TextBox>(dialog, "txtBoxUsername").Text = "  ";
                    Dialogs.ClickLater(dialog, "btnOK");
                    stage = 1;
                }
                else if (stage == 1 && box != null)
                {
                    refusal = Dialogs.MessageText(box);
                    box.Close();
                    stage = 2;
                }
                else if (stage == 2 && box == null)
                {
                    stayedOpen = dialog != null;
                    UiThread.Find<TextBox>(dialog, "txtBoxUsername").Text = "CORP\\scanner";
                    UiThread.Find<TextBox>(dialog, "txtBoxPass").Text = "s3cret";
                    UiThread.Find<Button>(dialog, "btnOK").PerformClick();
                    return true;
                }
                return false;
            });

            // Changing only the user keeps the password.
            Dialogs.Drive(() => page.OnRequest("test", "select", "properties"), () =>
            {
                DADiscoveryCredentials dialog = UiThread.Form<DADiscoveryCredentials>();
                if (dialog == null)
                    return false;
                UiThread.Find<TextBox>(dialog, "txtBoxUsername").Text = "CORP\\collector";
                UiThread.Find<Button>(dialog, "btnOK").PerformClick();
                return true;
            });

            Assert.Equal("The username can not be empty!", refusal);
            Assert.True(stayedOpen);
            DObj stored = ConfigMgr.LoadObjects(AuthenticationSettings.FileName)["Authentication"];
            Assert.Equal("CORP\\collector", stored.Get("AutoDiscoveryUser", ""));
            Assert.NotEqual("s3cret", stored.Get("AutoDiscoveryPass", ""));
            Assert.Equal("s3cret", EncryptionModule.Encrypter.Decrypt(stored.Get("AutoDiscoveryPass", "")));
        }

        [Fact]
        public void AutoUpdateOptionsAreLoadedFromAndSavedToTheUpdaterConfiguration()
        {
            Configuration cfg = new Configuration();
            Operations ops = new Operations();
            ops.SaveAutoUpdateConfiguration(cfg.UpdateConfigFilePath, ops.InitializeUpdateConfigClass());
            UpdaterConfigPage page = new UpdaterConfigPage();
            page.Framework = Dialogs.Framework(Rights.Read | Rights.Write);
            bool loaded = false;
            Dialogs.Drive(() => page.OnRequest("test", "select", "properties"), () =>
            {
                DConfig dialog = UiThread.Form<DConfig>();
                if (dialog == null)
                    return false;
                ComboBox period = UiThread.Find<ComboBox>(dialog, "cbUpdatePeriod");
                RadioButton notify = UiThread.Find<RadioButton>(dialog, "rbUpdNotify");
                loaded = period.SelectedIndex == 0 && !notify.Checked;
                period.SelectedIndex = 1;
                notify.Checked = true;
                UiThread.Find<Button>(dialog, "btnOK").PerformClick();
                return true;
            });

            ESMAutoUpdateConfiguration saved = new Operations().LoadAutoUpdateConfiguration(cfg.UpdateConfigFilePath);
            Assert.True(loaded);
            Assert.Equal(ESMAutoUpdateConfiguration.UpdateInterval.Weekly, saved.Interval);
            Assert.True(saved.OnlyNotify);
            Assert.False(saved.InstallUpdatesAutomatically);
        }

        [Fact]
        public void AUserWithoutWriteRightsSeesTheDialogsReadOnly()
        {
            CalvaTro.UI.PageControl[] pages = { new ConfigADiscoveryCredentialsPage(), new UpdaterConfigPage() };
            foreach (CalvaTro.UI.PageControl page in pages)
            {
                page.Framework = Dialogs.Framework(Rights.Read);
                bool readOnly = false;
                Dialogs.Drive(() => page.OnRequest("test", "select", "properties"), () =>
                {
                    Form dialog = UiThread.Form<CommonUtils.PropertyPage.PropertyPageBase>();
                    if (dialog == null)
                        return false;
                    TabPage tab = UiThread.Find<TabControl>(dialog).TabPages[0];
                    readOnly = !UiThread.Find<Button>(dialog, "btnOK").Enabled && tab.Controls.Cast<Control>().All(c => !c.Enabled);
                    UiThread.Find<Button>(dialog, "btnCancel").PerformClick();
                    return true;
                });
                Assert.True(readOnly, page.GetType().Name);
            }
        }
    }
}
