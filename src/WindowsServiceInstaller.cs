using System.ServiceProcess;
using System.Configuration.Install;
using System.ComponentModel;

namespace MediaGatewayService
{
    /// <summary>
    /// RunInstaller(true) lets installutil find this class and register the service.
    /// </summary>
    [RunInstaller(true)]
    public class WindowsServiceInstaller : Installer
    {
        public WindowsServiceInstaller()
        {
            //Create Instances of the Installers
            ServiceProcessInstaller processInstaller = new ServiceProcessInstaller();
            ServiceInstaller serviceInstaller = new ServiceInstaller();

            //Set the privileges
            processInstaller.Account = ServiceAccount.LocalSystem;

            //Set the services Name
            serviceInstaller.DisplayName = "SSM MediaGateway";
            // Manual start: the service does not start at boot and must be started by hand or by
            // another program.
            serviceInstaller.StartType = ServiceStartMode.Manual;

            //must match the ServiceName of ServiceBase class       
            serviceInstaller.ServiceName = "MediaGatewayService";

            //Add Installers to collection 
            Installers.Add(processInstaller);
            Installers.Add(serviceInstaller);
        }
    }
}
