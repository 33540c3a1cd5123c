// Stand-in for the cloud the desktop program syncs with: runs cCloudServer on the port of the
// setting "Port" with the data folder of the setting "DataFolder" (beside the program), the account
// of the settings "Login" and "Password" and the REST API user of "ApiUserId" and "ApiKey" until
// Enter is pressed.
using System;
using System.Configuration;
using System.IO;

namespace CloudServer
{
    public static class Program
    {
        public static void Main()
        {
            var loSettings = ConfigurationManager.AppSettings;
            using (var loServer = new cCloudServer(int.Parse(loSettings["Port"]), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, loSettings["DataFolder"])))
            {
                loServer.AddAccount(loSettings["Login"], loSettings["Password"]);
                loServer.AddAccount(loSettings["ApiUserId"], loSettings["ApiKey"]);
                Console.WriteLine("Cloud at " + loServer.RootUrl + " (preference WebserviceBaseUrl); Enter ends.");
                Console.ReadLine();
            }
        }
    }
}
