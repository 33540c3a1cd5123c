// Stand-in for the cloud the desktop program syncs with: runs cCloudServer on the port of the
// setting "Port" with the account of the settings "Login" and "Password" until Enter is pressed.
using System;
using System.Configuration;

namespace CloudServer
{
    public static class Program
    {
        public static void Main()
        {
            var loSettings = ConfigurationManager.AppSettings;
            using (var loServer = new cCloudServer(int.Parse(loSettings["Port"])))
            {
                loServer.AddAccount(loSettings["Login"], loSettings["Password"]);
                Console.WriteLine("Cloud at " + loServer.RootUrl + " (preference WebserviceBaseUrl); Enter ends.");
                Console.ReadLine();
            }
        }
    }
}
