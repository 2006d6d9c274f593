using System.Windows.Forms;
using CalvaTro;
using CalvaTro.UI;
using CommonUtils;

namespace General
{
    /// <summary>
    /// The page idGeneral: shows LicensingPage and hands it the requests sent to idGeneral.
    /// "select" with "updateLic" opens the key dialog, with "showInvalidLicenseLink" the article on
    /// invalid keys; "select" alone or with "showLicensePage" only shows the page (the framework
    /// brings it to the front). "warnlicenseuser" (operation, days left) shows the licence band.
    /// </summary>
    [Page]
    public class GeneralPage : PageControl
    {
        private LicensingPage licensingPage;

        public GeneralPage()
        {
            navigationControl.Visible = false;
            splitter.Visible = false;
        }

        /// <summary>
        /// Created once the framework is set, which LicensingPage needs as soon as it loads;
        /// read-only unless the login may change the licence.
        /// </summary>
        private LicensingPage LicensingPage
        {
            get
            {
                if (licensingPage == null)
                {
                    licensingPage = new LicensingPage();
                    licensingPage.Framework = Framework;
                    licensingPage.Dock = DockStyle.Fill;
                    panelPageContent.Controls.Add(licensingPage);
                }
                UserRightsPolicy userRights = (UserRightsPolicy)Framework.GetSharedObject("loginUserRightsPolicy");
                licensingPage.IsReadOnly = (userRights.GetRightPolicy("General.Licensing") & PolicyStatus.Writable) != PolicyStatus.Writable;
                return licensingPage;
            }
        }

        public override void OnSelect()
        {
            base.OnSelect();
            LicensingPage.Visible = true;
        }

        public override object OnRequest(string senderId, string method, params object[] list)
        {
            string what = list != null && list.Length > 0 ? list[0] as string : null;
            if (method == "select" && what == "updateLic")
                LicensingPage.EditLicense();
            else if (method == "select" && what == "showInvalidLicenseLink")
                LicensingPage.LaunchKBaseArticle();
            else if (method == "warnlicenseuser")
                LicensingPage.ShowLicenseWarning((int)list[0], (int)list[1]);
            return null;
        }
    }
}
