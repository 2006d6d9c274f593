using System.ServiceProcess;

namespace ESMMgr
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // ServiceBase.Run blocks until the service stops and expects to be launched by the
            // service control manager.
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new ESMMgrService()  
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
