using System;
using System.Windows.Forms;
using CommonUtils.PropertyPage;
using CommonUtils;
using selmcrmi.Authentication;
using ConfigAutoDiscoveryCredentials.Properties;

namespace ConfigAutoDiscoveryCredentials
{
    /// <summary>
    /// Inherits the PropertyPageBase to create the auto-discovery credentials dialog
    /// </summary>
    public partial class DADiscoveryCredentials : PropertyPageBase
    {
        //string variable to display the dummy password
        private string dummyPassword = "DummyPassword";

        /// <summary>
        /// Class constructor
        /// </summary>
        public DADiscoveryCredentials()
        {
            InitializeComponent();
        }

        /// <summary>
        /// load setting, no additional input
        /// </summary>
        private void DADiscoveryCredentials_Load(object sender, EventArgs e)
        {   
            //load the settings from the AuthenticationSettings class
            LoadSettings();

            //the textboxes are clear due to data load
            IsDirty = false;
        }

        /// <summary>
        /// Load the auto-discovery settings
        /// </summary>
        private void LoadSettings()
        {
            //load the username
            txtBoxUsername.Text = AuthenticationSettings.AutoDiscoveryUser;

            //load the password
            txtBoxPass.Text = dummyPassword;
        }

        /// <summary>
        /// Empty method for the tab page click event
        /// </summary>
        private void tabPageGeneral_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Change the IsDirty value to true
        /// </summary>
        private void txtBoxUsername_TextChanged(object sender, EventArgs e)
        {
            // Setting the boxes in LoadSettings also raises this handler, which is why the Load
            // handler clears IsDirty only after LoadSettings.
            IsDirty = true;
        }

        /// <summary>
        /// Change the IsDirty value to true
        /// </summary>
        private void txtBoxPass_TextChanged(object sender, EventArgs e)
        {
            // Any edit marks the page as changed, including replacing the placeholder text that
            // LoadSettings puts in the password box.
            IsDirty = true;
        }

        /// <summary>
        /// data validation for username
        /// </summary>
        /// <returns>true if validation success, false if not</returns>
        private bool DADiscoveryCredentials_ValidateData()
        {
            //check the text of the username, if empty display an error and return false, if not return true
            if (txtBoxUsername.Text.Trim().Length == 0)
            {
                // Trim makes a name of only spaces count as empty. The untrimmed text is what gets
                // saved.
                MsgBox.Show(Resources.InvalidUsername, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // The password is not checked here, so an empty password passes validation.
            return true;
        }

        /// <summary>
        /// Save auto-discovery sttings
        /// </summary>
        /// <param name="isNew"></param>
        /// <param name="sender"></param>
        private void DADiscoveryCredentials_SaveData(bool isNew, PropertyPageBase sender)
        {
            //set the new auto-discovery username
            AuthenticationSettings.AutoDiscoveryUser = txtBoxUsername.Text;

            //set the new auto-discovery password; the dummy text shown for it leaves it unchanged
            if (txtBoxPass.Text != dummyPassword)
                AuthenticationSettings.AutoDiscoveryPass = txtBoxPass.Text;
        }
    }
}
