/*
 * A WinForms user control, built on BaseUI, edits the SSH private-key test settings of a
 * CustomCheckPropeties model: host, user name, key file path and passphrase. Bind puts a text box
 * tied to a model property into each placeholder. It also subscribes to the model's
 * PropertyChanged, so the Test button is enabled only while the model reports NoError. Browse
 * writes a chosen file path into model.PrivateKey, and Test runs model.TestWithTestProperties,
 * showing any exception in a message box. Both click handlers expect Helper to be an
 * SSHAuthenticationTestDataUIHelper whose ObjectModel is a CustomCheckPropeties.
 */
using System;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;
using landetro.NSM.Core;
using landetro.NSM.WinForms.Controls;
using h = landetro.NSM.WinForms.Helpers;

namespace landetro.NSM.WinForms.StandardUI
{
    public class SSHAuthenticationTestDataUI : BaseUI
    {
        #region Designer
        /// <summary>
        /// Container for designer components; disposed in Dispose only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ControlPlaceHolder userName;
        private System.Windows.Forms.Label userNameLabel;
        private System.Windows.Forms.Label privateKeyLabel;
        private ControlPlaceHolder privateKey;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.Button testButton;
        private ControlPlaceHolder keyPassphrase;
        private System.Windows.Forms.Label keyPassphraseLabel;
        private System.Windows.Forms.Label hostLabel;
        private ControlPlaceHolder host;

        /// <summary>
        /// Frees the container only on an explicit dispose (disposing true), then always hands on
        /// to BaseUI.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// The four placeholders are left empty here; Bind fills them later. The BeginInit/EndInit
        /// pairs on the inherited ModelErrorProvider and uiBindingSource bracket the whole setup,
        /// and the layout stays suspended until every control is added.
        /// </summary>
        private void InitializeComponent()
        {
            this.userNameLabel = new System.Windows.Forms.Label();
            this.privateKeyLabel = new System.Windows.Forms.Label();
            this.browseButton = new System.Windows.Forms.Button();
            this.testButton = new System.Windows.Forms.Button();
            this.privateKey = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            this.userName = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            this.keyPassphrase = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            this.keyPassphraseLabel = new System.Windows.Forms.Label();
            this.hostLabel = new System.Windows.Forms.Label();
            this.host = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            ((System.ComponentModel.ISupportInitialize)(this.ModelErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // userNameLabel
            // 
            this.userNameLabel.AutoSize = true;
            this.userNameLabel.Location = new System.Drawing.Point(28, 58);
            this.userNameLabel.Name = "userNameLabel";
            this.userNameLabel.Size = new System.Drawing.Size(61, 13);
            this.userNameLabel.TabIndex = 19;
            this.userNameLabel.Text = "User name:";
            // 
            // privateKeyLabel
            // 
            this.privateKeyLabel.AutoSize = true;
            this.privateKeyLabel.Location = new System.Drawing.Point(26, 85);
            this.privateKeyLabel.Name = "privateKeyLabel";
            this.privateKeyLabel.Size = new System.Drawing.Size(63, 13);
            this.privateKeyLabel.TabIndex = 21;
            this.privateKeyLabel.Text = "Private key:";
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(276, 82);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(84, 23);
            this.browseButton.TabIndex = 22;
            this.browseButton.Text = "Browse";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // testButton
            // 
            this.testButton.Location = new System.Drawing.Point(276, 136);
            this.testButton.Name = "testButton";
            this.testButton.Size = new System.Drawing.Size(84, 23);
            this.testButton.TabIndex = 27;
            this.testButton.Text = "Test";
            this.testButton.UseVisualStyleBackColor = true;
            this.testButton.Click += new System.EventHandler(this.testButton_Click);
            // 
            // privateKey
            // 
            this.privateKey.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.privateKey.Location = new System.Drawing.Point(102, 82);
            this.privateKey.Name = "privateKey";
            this.privateKey.Size = new System.Drawing.Size(164, 22);
            this.privateKey.TabIndex = 20;
            // 
            // userName
            // 
            this.userName.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.userName.Location = new System.Drawing.Point(102, 54);
            this.userName.Name = "userName";
            this.userName.Size = new System.Drawing.Size(258, 22);
            this.userName.TabIndex = 18;
            // 
            // keyPassphrase
            // 
            this.keyPassphrase.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.keyPassphrase.Location = new System.Drawing.Point(102, 108);
            this.keyPassphrase.Name = "keyPassphrase";
            this.keyPassphrase.Size = new System.Drawing.Size(258, 22);
            this.keyPassphrase.TabIndex = 23;
            // 
            // keyPassphraseLabel
            // 
            this.keyPassphraseLabel.AutoSize = true;
            this.keyPassphraseLabel.Location = new System.Drawing.Point(4, 113);
            this.keyPassphraseLabel.Name = "keyPassphraseLabel";
            this.keyPassphraseLabel.Size = new System.Drawing.Size(85, 13);
            this.keyPassphraseLabel.TabIndex = 24;
            this.keyPassphraseLabel.Text = "Key passphrase:";
            // 
            // hostLabel
            // 
            this.hostLabel.AutoSize = true;
            this.hostLabel.Location = new System.Drawing.Point(57, 32);
            this.hostLabel.Name = "hostLabel";
            this.hostLabel.Size = new System.Drawing.Size(32, 13);
            this.hostLabel.TabIndex = 29;
            this.hostLabel.Text = "Host:";
            // 
            // host
            // 
            this.host.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.host.Location = new System.Drawing.Point(102, 27);
            this.host.Name = "host";
            this.host.Size = new System.Drawing.Size(258, 22);
            this.host.TabIndex = 28;
            // 
            // SSHAuthenticationTestDataUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.hostLabel);
            this.Controls.Add(this.host);
            this.Controls.Add(this.testButton);
            this.Controls.Add(this.keyPassphraseLabel);
            this.Controls.Add(this.keyPassphrase);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.privateKeyLabel);
            this.Controls.Add(this.privateKey);
            this.Controls.Add(this.userNameLabel);
            this.Controls.Add(this.userName);
            this.Name = "SSHAuthenticationTestDataUI";
            this.Size = new System.Drawing.Size(379, 197);
            ((System.ComponentModel.ISupportInitialize)(this.ModelErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion

        public SSHAuthenticationTestDataUI()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the translated texts replace the designer's label
            // texts.
            this.hostLabel.Text = Ex.Translate("Host");
            this.userNameLabel.Text = Ex.Translate("User name");
            this.privateKeyLabel.Text = Ex.Translate("Private key");
            this.keyPassphraseLabel.Text = Ex.Translate("Key passphrase");
        }

        /// <summary>
        /// base.Bind runs first, before the model is cast and any control is mapped. The model must
        /// implement both INotifyPropertyChanged and IExDataErrorInfo, because it is cast to each.
        /// </summary>
        protected override void Bind(h.UIHelper uiHelper)
        {
            base.Bind(uiHelper);
            // Removing the handler before adding it keeps a single subscription if Bind runs more
            // than once for the same model.
            var model = uiHelper.ObjectModel as CustomCheckPropeties;
            ((System.ComponentModel.INotifyPropertyChanged)model).PropertyChanged -= this.SSHAuthenticationTestDataUI_PropertyChanged;
            ((System.ComponentModel.INotifyPropertyChanged)model).PropertyChanged += this.SSHAuthenticationTestDataUI_PropertyChanged;

            // MapControl returns the WatermarkTextBox it places, as the PasswordChar assignment
            // below relies on.
            WFEx.MapControl<WatermarkTextBox>(uiHelper, host, () => model.PrivateKeyHost);
            WFEx.MapControl<WatermarkTextBox>(uiHelper, userName, () => model.PrivateKeyUserName);
            WFEx.MapControl<WatermarkTextBox>(uiHelper, privateKey, () => model.PrivateKey);
            // The passphrase is masked on screen.
            WFEx.MapControl<WatermarkTextBox>(uiHelper, keyPassphrase, () => model.KeyPassPhrasse).PasswordChar = '*';
            // Sets the starting state from the model's current validity; later changes come
            // through the PropertyChanged handler.
            bool noError = ((NSM.Interfaces.IExDataErrorInfo)model).NoError;
            this.testButton.Enabled = noError;
        }

        /// <summary>
        /// Detaches itself while the button state is updated, so a property change raised during
        /// the update does not re-enter this handler; the finally block reattaches it even if
        /// reading NoError throws.
        /// </summary>
        private void SSHAuthenticationTestDataUI_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            (sender as NSM.Interfaces.IExNotifyPropertyChanged).PropertyChanged -= SSHAuthenticationTestDataUI_PropertyChanged;
            try
            {
                // The sender is taken to be the model itself, since it is cast to IExDataErrorInfo
                // to read NoError.
                var noError = (sender as NSM.Interfaces.IExDataErrorInfo).NoError;
                this.testButton.Enabled = noError;
            }
            finally
            {
                (sender as NSM.Interfaces.IExNotifyPropertyChanged).PropertyChanged += SSHAuthenticationTestDataUI_PropertyChanged;
            }
        }

        /// <summary>
        /// The clicked button is taken from sender, so this handler expects to be wired only to a
        /// Button.
        /// </summary>
        private void browseButton_Click(object sender, EventArgs e)
        {
            var btn = sender as System.Windows.Forms.Button;
            // Unhooked while the dialog is open so a repeated click cannot open a second dialog;
            // the finally block restores it on cancel as well as on success.
            btn.Click -= browseButton_Click;
            try
            {
                var helper = Helper as h.SSHAuthenticationTestDataUIHelper;
                var model = helper.ObjectModel as CustomCheckPropeties;

                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Title = Ex.Translate("Select private key file");
                // The dialog opens on the key path already set.
                fileDialog.FileName = model.PrivateKey;

                // On cancel the model's key path is left unchanged.
                if (fileDialog.ShowDialog(this) != System.Windows.Forms.DialogResult.OK) return;

                // Only an OK result reaches this line, replacing the model's key path with the
                // selected file.
                model.PrivateKey = fileDialog.FileName;
            }
            finally
            {
                btn.Click += browseButton_Click;
            }
        }

        /// <summary>
        /// The icon starts as Asterisk and is switched to Hand only when the test throws.
        /// </summary>
        private void testButton_Click(object sender, EventArgs e)
        {
            MessageBoxIcon icon = MessageBoxIcon.Asterisk;
            var helper = Helper as h.SSHAuthenticationTestDataUIHelper;
            var model = helper.ObjectModel as CustomCheckPropeties;

            try
            {
                // The wait cursor is set inside the try block, so the finally block resets it
                // whether the test succeeds or fails.
                this.Cursor = Cursors.WaitCursor;
                string host = this.host.TheControl.Text;
                string userName = this.userName.TheControl.Text;
                string privateKey = this.privateKey.TheControl.Text;
                string keyPassphrase = this.keyPassphrase.TheControl.Text;

                MessagesDisplay.AsyncShow(this);
                // The test runs with the model's properties.
                model.TestWithTestProperties();
            }
            catch (Exception ex)
            {
                // The failure is reported with the exception message; the finally block restores
                // the cursor either way.
                string message = Ex.Translate("An error occured: ") + Environment.NewLine + ex.Message;
                icon = MessageBoxIcon.Hand;
                // The error box uses OK as its only button and the Hand icon chosen just above.
                MsgBox.Show(message, MessageBoxButtons.OK, icon);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }
    }
}
