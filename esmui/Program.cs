using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using CalvaTro;
using CalvaTro.Exceptions;
using CommonUtils;
using selmcrmi;
using selmcrmi.Authentication;

namespace esmui
{
    /// <summary>
    /// The management console: the CalvaTro framework with the pages of
    /// Data\toolcfg_frameworkConfig.xml, the licence reminder at start (Initializer) and the
    /// product's own resources (Resources.resx).
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            FormApplication<ProductInformation> application;
            try
            {
                application = new FormApplication<ProductInformation>(true);
            }
            catch (InstanceAlreadyRunningException)
            {
                // The running copy was brought to the front.
                return;
            }
            ResourceManager resources = new ResourceManager("esmui.Resources", typeof(Program).Assembly);
            application.MainFormSize = new Size(1000, 700);
            application.MinMainFormSize = new Size(800, 560);
            application.MainFormIcon = (Icon)resources.GetObject("esmui");
            application.ResourceManager = resources;
            application.SplashScreen = CreateSplashScreen();
            application.ApplicationInitializer = new Initializer.AppInitializer();
            // The console logs in with the stored login (as importsettings does without /user:);
            // the pages read the login's rights from the shared policy.
            AuthenticationSettings.LoginUser(AuthenticationSettings.DefaultUser, AuthenticationSettings.DefaultPass);
            UserRightsPolicy rightsPolicy = new UserRightsPolicy();
            rightsPolicy.CreateUserRightsPolicy((Rights)AuthenticationSettings.Rights, AuthenticationSettings.UserId);
            application.Framework.SetSharedObject("loginUserRightsPolicy", rightsPolicy);
            application.Framework.SetSharedObject("backup_loginUserRightsPolicy", rightsPolicy);
            application.Run();
        }

        /// <summary>
        /// A plain window with the product's name and copyright, shown while the console starts.
        /// </summary>
        private static Form CreateSplashScreen()
        {
            Branding branding = new Branding();
            Form splash = new Form();
            splash.FormBorderStyle = FormBorderStyle.None;
            splash.BackColor = Color.White;
            splash.Size = new Size(420, 160);
            splash.Text = branding.GetProperty("ProductNameLong");
            Label name = new Label();
            name.Text = branding.GetProperty("ProductNameLong") + Environment.NewLine + Environment.NewLine + "Starting...";
            name.Font = new Font(name.Font.FontFamily, 14, FontStyle.Bold);
            name.Dock = DockStyle.Fill;
            name.TextAlign = ContentAlignment.MiddleCenter;
            Label copyright = new Label();
            copyright.Text = branding.GetProperty("Copyright");
            copyright.Dock = DockStyle.Bottom;
            copyright.TextAlign = ContentAlignment.MiddleCenter;
            splash.Controls.Add(name);
            splash.Controls.Add(copyright);
            return splash;
        }
    }
}
