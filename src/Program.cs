/*
 * Hands one Service1 instance to the Windows service control manager; ServiceBase.Run blocks until
 * the service stops.
 */
using System.ServiceProcess;

namespace MediaGatewayService
{
    static class Program
    {
        /// <summary>
        /// 해당 응용 프로그램의 주 진입점입니다.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            
            ServicesToRun = new ServiceBase[]
            {
                new Service1()
            };
			ServiceBase.Run(ServicesToRun);
        }
    }
}
