/*
 * Base property page for a check's settings: a header, an optional help note, a defaults link and
 * a test strip with host, user and password fields plus Test and SSH key buttons. Bind shows or
 * hides these parts based on attributes of the model and its parent and on whether the model is a
 * CustomCheckPropeties. It maps the test fields to the model's test properties and subscribes to
 * its change events so the Test button follows the model's error state. The SSH dialog edits the
 * model's key settings in place, and Cancel restores them. The page has a fixed size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CommonUtils.PropertyPage;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.Attributes;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Controls;

namespace landetro.NSM.WinForms.StandardUI
{
    public class CustomPropertiesBaseUI : BaseUI
    {
        public CustomPropertiesBaseUI()
        {
            // The designer code creates the header, link and buttons used below, so it must run
            // first.
            InitializeComponent();
            propertyPageHeader.SetPictureBoxSizeMode(PictureBoxSizeMode.Zoom);
            propertyPageHeader.Image = Images._32_Monitoring_checks;
            testButton.Text = Ex.Translate("Test");
            clickHereToLoadSample.Text = Ex.Translate("click here to load defaults");
            // The link's handler is attached here, unlike the two buttons, whose handlers the
            // designer code attaches.
            clickHereToLoadSample.Click += new EventHandler(clickHereToLoadSample_Click);
        }

        /// <summary>
        /// The model must be an IChild with a non-null Parent, an INotifyPropertyChanged and an
        /// IExDataErrorInfo, since each cast is used without a null check.
        /// </summary>
        protected override void Bind(UIHelper uiHelper)
        {
            base.Bind(uiHelper);

            Type parentType = (uiHelper.ObjectModel as IChild).Parent.GetType();

            var noComputersAttr
                = Ex.FindFirstAttribute<NoComputersPropertiesAttribute>(parentType, true);

            // A NoComputersProperties attribute on the parent's type hides the host, user and
            // password fields; the Test button stays visible.
            bool hasNoComputers = noComputersAttr != null;

            host.Visible
                = !hasNoComputers;

            user.Visible
                = !hasNoComputers;

            password.Visible
                = !hasNoComputers;

            // This removes the handler the designer attached and any left by an earlier Bind, so
            // only a Linux model gets exactly one handler back below.
            sshAuthenticationButton.Click -= new EventHandler(sshAuthenticationButton_Click);

            var isLinux
                = Ex.FindFirstAttribute<LinuxAttribute>(uiHelper.ObjectModel.GetType(), true);

            // Non-Linux models get a single 82-pixel Test button; Linux models split that space
            // into two 41-pixel buttons, Test and SSH.
            if (isLinux == null)
            {
                testButton.Width = 82;
                sshAuthenticationButton.Visible = false;
            }
            else
            {
                testButton.Width = 41;
                sshAuthenticationButton.Width = 41;
                sshAuthenticationButton.Visible = true;

                sshAuthenticationButton.Click += new EventHandler(sshAuthenticationButton_Click);
            }

            propertyPageHeader.Title = uiHelper.Description;
            noteControl.Title = uiHelper.Help;

            // With no help text, the note is hidden and the test strip grows by 12 pixels.
            if (string.IsNullOrWhiteSpace(noteControl.Title))
            {
                noteControl.Visible = false;
                testPanel.Height += 12;
            }

            var customCheckPropeties = uiHelper.ObjectModel as CustomCheckPropeties;

            // Only a CustomCheckPropeties model gets the test strip; its test values are loaded
            // before the fields are mapped.
            if (customCheckPropeties == null)
                testPanel.Visible = false;
            else
            {
                testPanel.Visible = true;

                customCheckPropeties.LoadTestValues();

                // Each placeholder is mapped to a watermark text box for the named test property;
                // the password box masks input with '*'.
                WFEx.MapControl<WatermarkTextBox>(uiHelper, host, () => customCheckPropeties.TestHostName).WatermarkText = Ex.Translate("host");
                WFEx.MapControl<WatermarkTextBox>(uiHelper, user, () => customCheckPropeties.TestUserName).WatermarkText = Ex.Translate("user name");
                var pw = WFEx.MapControl<WatermarkTextBox>(uiHelper, password, () => customCheckPropeties.TestPassword);
                pw.WatermarkText = Ex.Translate("password");
                pw.PasswordChar = '*';
            }

            (uiHelper.ObjectModel as INotifyPropertyChanged).PropertyChanged 
                += new PropertyChangedEventHandler(CustomPropertiesBaseUI_PropertyChanged);
            // Calling the handler once with null event args sets the Test button from the model's
            // current error state without waiting for a change.
            CustomPropertiesBaseUI_PropertyChanged(uiHelper.ObjectModel, null);
        }

        /// <summary>
        /// Opens the SSH key dialog on the helper's model, which is cast to CustomCheckPropeties;
        /// Bind attaches this handler only for Linux models. An empty key host or user name is
        /// first filled in from the test host or user.
        /// </summary>
        void sshAuthenticationButton_Click(object sender, EventArgs e)
        {
            CustomCheckPropeties checkPropeties = Helper.ObjectModel as CustomCheckPropeties;

            /* Save the Private Key data. Used when reverting... */
            var oPrivateKeyHost = checkPropeties.PrivateKeyHost;
            var oPrivateKeyUserName = checkPropeties.PrivateKeyUserName;
            var oPrivateKey = checkPropeties.PrivateKey;
            var oKeyPassPhrasse = checkPropeties.KeyPassPhrasse;

            if (string.IsNullOrWhiteSpace(checkPropeties.PrivateKeyHost))
                checkPropeties.PrivateKeyHost = checkPropeties.TestHostName;
            if (string.IsNullOrWhiteSpace(checkPropeties.PrivateKeyUserName))
                checkPropeties.PrivateKeyUserName = checkPropeties.TestUserName;

            SSHAuthenticationTestDataUIHelper uiHelper
                = new SSHAuthenticationTestDataUIHelper(checkPropeties);

            // The flag is true only while the dialog is open; the finally block clears it even if
            // the dialog throws.
            checkPropeties.IsPrivaterKeyTest = true;
            try
            {
                // if cancelled, reset the old private key values!
                if (System.Windows.Forms.DialogResult.Cancel 
                    == WFEx.ShowTabForm(uiHelper
                            , Ex.Translate("SSH key authentication")
                            , 416, 416
                            , Ex.Translate("SSH key authentication")))
                {
                    // Cancel restores all four saved values, which undoes the host and user name
                    // filled in above; any other result keeps the edits.
                    checkPropeties.PrivateKeyHost = oPrivateKeyHost;
                    checkPropeties.PrivateKeyUserName = oPrivateKeyUserName;
                    checkPropeties.PrivateKey = oPrivateKey;
                    checkPropeties.KeyPassPhrasse = oKeyPassPhrasse;
                }
            }
            finally
            {
                checkPropeties.IsPrivaterKeyTest = false;
            }
        }

        /// <summary>
        /// The event args are ignored, so null is allowed; the sender must implement
        /// IExDataErrorInfo.
        /// </summary>
        void CustomPropertiesBaseUI_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var dataErrorInfo = sender as IExDataErrorInfo;
            testButton.Enabled = dataErrorInfo.NoError;
        }

        protected void SetHeaderImage(Image img)
        {
            propertyPageHeader.Image = img;
        }

        /// <summary>
        /// Both size limits return 373x317 and ignore assignment, which fixes the page at its
        /// designer size.
        /// </summary>
        public override Size MinimumSize
        {
            get { return new Size(373, 317); }
            set { }
        }

        public override Size MaximumSize
        {
            get { return MinimumSize; }
            set { }
        }

        /// <summary>
        /// Hidden from the designer's property grid; it gives callers access to the header control.
        /// </summary>
        [Browsable(false)]
        public PropertyPageHeader PageHeader
        {
            get { return propertyPageHeader; }
        }

        #region Visual Studion
        private System.ComponentModel.IContainer components;

        #region Visual Studio
        private PropertyPageHeader propertyPageHeader;
        private NoteControl noteControl;
        #endregion

        /// <summary>
        /// The sender must be a LinkLabel. The handler is detached while defaults load and
        /// reattached in the finally block, so a Click raised during loading does not run it again.
        /// A model that is not a BaseClass is left unchanged.
        /// </summary>
        private void clickHereToLoadSample_Click(object sender, EventArgs e)
        {
            var linkLabel = sender as LinkLabel;
            try
            {
                linkLabel.Click -= new System.EventHandler(this.clickHereToLoadSample_Click);

                var baseObject = Ex.As<BaseClass>(ObjectModel);
                if (baseObject != null)
                    baseObject.LoadDefaultvalues(false);
            }
            finally
            {
                linkLabel.Click += new System.EventHandler(this.clickHereToLoadSample_Click);
            }
        }

        /// <summary>
        /// The button stays disabled while the messages display opens and the test runs. The
        /// finally block enables it again, even after the early return for a model that is not a
        /// CustomCheckPropeties.
        /// </summary>
        private void testButton_Click(object sender, EventArgs e)
        {

            testButton.Enabled = false;
            try
            {
                MessagesDisplay.AsyncShow(this);

                var checkPropeties = ObjectModel as CustomCheckPropeties;

                if (checkPropeties == null)
                    return;

                checkPropeties.TestWithTestProperties();
            }
            finally
            {
                testButton.Enabled = true;
            }
        }



        /// <summary>
        /// Disposing also calls MessagesDisplay.SmartClose, the counterpart of the AsyncShow call
        /// in the Test handler, before releasing components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MessagesDisplay.SmartClose();

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomPropertiesBaseUI));
            this.propertyPageHeader = new CommonUtils.PropertyPage.PropertyPageHeader();
            this.noteControl = new CommonUtils.PropertyPage.NoteControl();
            this.clickHereToLoadSample = new System.Windows.Forms.LinkLabel();
            this.testPanel = new System.Windows.Forms.Panel();
            this.userAutenth = new System.Windows.Forms.TableLayoutPanel();
            this.password = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            this.user = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            this.host = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.sshAuthenticationButton = new System.Windows.Forms.Button();
            this.testButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.ModelErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiBindingSource)).BeginInit();
            this.testPanel.SuspendLayout();
            this.userAutenth.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // propertyPageHeader
            // 
            this.propertyPageHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.propertyPageHeader.Image = ((System.Drawing.Image)(resources.GetObject("propertyPageHeader.Image")));
            this.propertyPageHeader.Location = new System.Drawing.Point(0, 0);
            this.propertyPageHeader.Name = "propertyPageHeader";
            this.propertyPageHeader.Size = new System.Drawing.Size(373, 52);
            this.propertyPageHeader.TabIndex = 6;
            this.propertyPageHeader.TabStop = false;
            this.propertyPageHeader.Title = "Create new Folder";
            // 
            // noteControl
            // 
            this.noteControl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.noteControl.Image = ((System.Drawing.Image)(resources.GetObject("noteControl.Image")));
            this.noteControl.Location = new System.Drawing.Point(0, 261);
            this.noteControl.Name = "noteControl";
            this.noteControl.Size = new System.Drawing.Size(373, 56);
            this.noteControl.TabIndex = 7;
            this.noteControl.Title = "Description... fddddddddd ggggggggg hhhhhhhh ytre treouu ghossde sdcsf dfdgfgbb " +
                "fhgfhhgh hhhh";
            // 
            // clickHereToLoadSample
            // 
            this.clickHereToLoadSample.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.clickHereToLoadSample.AutoSize = true;
            this.clickHereToLoadSample.Location = new System.Drawing.Point(3, 304);
            this.clickHereToLoadSample.Name = "clickHereToLoadSample";
            this.clickHereToLoadSample.Size = new System.Drawing.Size(128, 13);
            this.clickHereToLoadSample.TabIndex = 8;
            this.clickHereToLoadSample.TabStop = true;
            this.clickHereToLoadSample.Text = "click here to load defaults";
            // 
            // testPanel
            // 
            this.testPanel.Controls.Add(this.userAutenth);
            this.testPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.testPanel.Location = new System.Drawing.Point(0, 233);
            this.testPanel.Name = "testPanel";
            this.testPanel.Size = new System.Drawing.Size(373, 28);
            this.testPanel.TabIndex = 9;
            // 
            // userAutenth
            // 
            this.userAutenth.ColumnCount = 4;
            this.userAutenth.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.userAutenth.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.userAutenth.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.userAutenth.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.userAutenth.Controls.Add(this.tableLayoutPanel2, 3, 0);
            this.userAutenth.Controls.Add(this.password, 2, 0);
            this.userAutenth.Controls.Add(this.host, 0, 0);
            this.userAutenth.Controls.Add(this.user, 1, 0);
            this.userAutenth.Dock = System.Windows.Forms.DockStyle.Top;
            this.userAutenth.Location = new System.Drawing.Point(0, 0);
            this.userAutenth.Name = "userAutenth";
            this.userAutenth.RowCount = 1;
            this.userAutenth.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.userAutenth.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.userAutenth.Size = new System.Drawing.Size(373, 28);
            this.userAutenth.TabIndex = 0;
            // 
            // password
            // 
            this.password.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.password.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.password.Location = new System.Drawing.Point(189, 3);
            this.password.Name = "password";
            this.password.Size = new System.Drawing.Size(87, 22);
            this.password.TabIndex = 19;
            // 
            // user
            // 
            this.user.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.user.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.user.Location = new System.Drawing.Point(96, 3);
            this.user.Name = "user";
            this.user.Size = new System.Drawing.Size(87, 22);
            this.user.TabIndex = 18;
            // 
            // host
            // 
            this.host.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.host.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.host.Location = new System.Drawing.Point(3, 3);
            this.host.Name = "host";
            this.host.Size = new System.Drawing.Size(87, 22);
            this.host.TabIndex = 17;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.sshAuthenticationButton, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.testButton, 0, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(279, 0);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(94, 28);
            this.tableLayoutPanel2.TabIndex = 20;
            // 
            // sshAuthenticationButton
            // 
            this.sshAuthenticationButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sshAuthenticationButton.Location = new System.Drawing.Point(50, 3);
            this.sshAuthenticationButton.Name = "sshAuthenticationButton";
            this.sshAuthenticationButton.Size = new System.Drawing.Size(41, 22);
            this.sshAuthenticationButton.TabIndex = 21;
            this.sshAuthenticationButton.Text = "Auth.";
            this.sshAuthenticationButton.UseVisualStyleBackColor = true;
            this.sshAuthenticationButton.Visible = false;
            this.sshAuthenticationButton.Click += new System.EventHandler(this.sshAuthenticationButton_Click);
            // 
            // testButton
            // 
            this.testButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.testButton.Location = new System.Drawing.Point(3, 3);
            this.testButton.Name = "testButton";
            this.testButton.Size = new System.Drawing.Size(41, 22);
            this.testButton.TabIndex = 20;
            this.testButton.Text = "Test";
            this.testButton.UseVisualStyleBackColor = true;
            this.testButton.Click += new System.EventHandler(this.testButton_Click);
            // 
            // CustomPropertiesBaseUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.clickHereToLoadSample);
            this.Controls.Add(this.testPanel);
            this.Controls.Add(this.noteControl);
            this.Controls.Add(this.propertyPageHeader);
            this.Name = "CustomPropertiesBaseUI";
            this.Size = new System.Drawing.Size(373, 317);
            ((System.ComponentModel.ISupportInitialize)(this.ModelErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiBindingSource)).EndInit();
            this.testPanel.ResumeLayout(false);
            this.userAutenth.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// These are the placeholders Bind passes to WFEx.MapControl for the test host, user and
        /// password fields.
        /// </summary>
        private ControlPlaceHolder password;
        private ControlPlaceHolder user;
        private ControlPlaceHolder host;
        private System.Windows.Forms.Button testButton;
        private System.Windows.Forms.LinkLabel clickHereToLoadSample;
        private System.Windows.Forms.Panel testPanel;
        private System.Windows.Forms.TableLayoutPanel userAutenth;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button sshAuthenticationButton;
        #endregion
    }
}
