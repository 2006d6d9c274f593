/*
 * A property page, built in code, for the folder that holds the event database files. The
 * constructor lays out the Storage tab and hooks ValidateData, which rejects a blank path, and
 * SaveData, which writes the trimmed path into fileConnection. FileConnection must be assigned
 * before the page is shown: it fills the controls, clears IsDirty, and is the object SaveData
 * writes to. ShowRotationPage must be set before Load; OnLoad then adds a read-only Rotation tab
 * built by RotationText from Nvps.Database.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CfgConnector;
using CommonUtils;
using CommonUtils.PropertyPage;
using DLibConnector;
using selmcrmi.DbConnections;

namespace ConfigDatabase
{
    /// <summary>
    /// The folder that holds the event database files (FileConnection.Path, on the database
    /// server), with a Browse button over the server's folders; ShowRotationPage adds a tab with
    /// the database rotation in effect. OK keeps a changed folder in FileConnection.
    /// </summary>
    public class DArchiveFolder : PropertyPageBase
    {
        private TabPage tabPageStorage = new TabPage("Storage");
        private PropertyPageHeader header = new PropertyPageHeader();
        private Label lblFolder = new Label();
        private TextBox txtPath = new TextBox();
        private Button btnBrowse = new Button();
        private Label lblDatabase = new Label();
        /// <summary>
        /// SaveData writes the new path into this object, and the caller reads it back through
        /// FileConnection.
        /// </summary>
        private DbConnInfo fileConnection;

        public DArchiveFolder()
        {
            header.Dock = DockStyle.Top;
            header.Title = "Where the collected events are stored";
            header.Image = Properties.Resources.folder;
            lblFolder.Text = "Folder of the event database files on the database server:";
            lblFolder.Location = new Point(9, 66);
            lblFolder.AutoSize = true;
            txtPath.Name = "txtPath";
            txtPath.Location = new Point(9, 86);
            txtPath.Size = new Size(270, 20);
            // Any text change marks the page changed, including a path filled in by Browse or by
            // the FileConnection setter.
            txtPath.TextChanged += delegate { IsDirty = true; };
            btnBrowse.Text = "Browse...";
            btnBrowse.Location = new Point(287, 84);
            // The current text is passed to BrowseForFolder, and whatever it returns replaces the
            // text.
            btnBrowse.Click += delegate { txtPath.Text = DLibAPI.BrowseForFolder(txtPath.Text); };
            lblDatabase.Location = new Point(9, 116);
            lblDatabase.AutoSize = true;
            tabPageStorage.Padding = new Padding(3);
            tabPageStorage.Controls.AddRange(new Control[] { header, lblFolder, txtPath, btnBrowse, lblDatabase });
            tabProperties.TabPages.Add(tabPageStorage);
            Text = "Database Storage";
            ValidateData += delegate
            {
                // Whitespace is trimmed first, so a path of only spaces counts as empty and raises
                // the warning.
                if (txtPath.Text.Trim().Length > 0)
                    return true;
                MsgBox.Show(Properties.Resources.EmptyFolder, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            };
            // Stores the trimmed path, so " Events " is saved as "Events".
            SaveData += delegate { fileConnection.Path = txtPath.Text.Trim(); };
        }

        public bool ShowRotationPage { get; set; }

        public DbConnInfo FileConnection
        {
            get { return fileConnection; }
            // Setting txtPath fires TextChanged, which sets IsDirty; that is why IsDirty is
            // cleared last, so loading a value does not count as an edit.
            set
            {
                fileConnection = value;
                txtPath.Text = value.Path;
                lblDatabase.Text = "Main database: " + value.DbName;
                IsDirty = false;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // The tab is built on each load only when the flag is set, so the flag must be set
            // before the dialog is shown.
            if (ShowRotationPage)
            {
                TabPage tabPageRotation = new TabPage("Rotation");
                Label lblRotation = new Label();
                lblRotation.Dock = DockStyle.Fill;
                lblRotation.Padding = new Padding(6);
                lblRotation.Text = RotationText(Nvps.Database);
                tabPageRotation.Controls.Add(lblRotation);
                tabProperties.TabPages.Add(tabPageRotation);
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// The rotation settings in effect, one line each.
        /// </summary>
        private static string RotationText(DatabaseNvps rotation)
        {
            List<string> lines = new List<string>();
            lines.Add("Rotation of the main database: " + (rotation.RotationEnabled ? "on" : "off"));
            if (rotation.RotateOnRecordLimit)
                lines.Add(string.Format("A new database at {0} events", rotation.RotationRecordLimit));
            if (rotation.RotateOnSpaceLimit)
                lines.Add(string.Format("A new database at {0} GB", rotation.RotationSpaceLimit));
            if (rotation.RotateAfterXWeeks)
                lines.Add(string.Format("A new database every {0} weeks", rotation.RotationAfterXWeeks));
            if (rotation.RotateEachXMonths)
                lines.Add(string.Format("A new database every {0} months", rotation.RotationEachXMonths));
            if (rotation.RotationMaxDatabases > 0)
                lines.Add(string.Format("At most {0} databases kept{1}", rotation.RotationMaxDatabases, rotation.RotationDeleteDatabases ? ", older ones deleted" : ""));
            return string.Join(Environment.NewLine, lines.ToArray());
        }
    }
}
