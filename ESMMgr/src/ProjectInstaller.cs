/*
 * Tells the installer framework, through RunInstaller(true), to register the service: it runs
 * under the LocalSystem account and starts automatically, with the service name, display name and
 * description set in InitializeComponent.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace ESMMgr
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstallerESMMgr;
        private ServiceInstaller serviceInstallerESMMger;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.serviceProcessInstallerESMMgr = new ServiceProcessInstaller();
            this.serviceInstallerESMMger = new ServiceInstaller();
            // 
            // serviceProcessInstallerESMMgr
            // 
            this.serviceProcessInstallerESMMgr.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstallerESMMgr.Password = null;
            this.serviceProcessInstallerESMMgr.Username = null;
            // 
            // serviceInstallerESMMger
            // 
            this.serviceInstallerESMMger.Description = "This service monitors LANDETRO EventsManager performance and automatic update activity.";
            this.serviceInstallerESMMger.DisplayName = "LANDETRO EventsManager Monitor";
            this.serviceInstallerESMMger.ServiceName = "LANDETRO ESM Monitor";
            this.serviceInstallerESMMger.StartType = ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new Installer[] {
                this.serviceProcessInstallerESMMgr,
                this.serviceInstallerESMMger});
        }
    }
}
