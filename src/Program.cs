/*
 * Entry point that passes one CurrencyUpdaterService instance to the service control manager
 * through ServiceBase.Run.
 */
using System.ServiceProcess;

namespace Currency_Updater_Service
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun = new ServiceBase[]
            {
                new CurrencyUpdaterService()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
