// Stand-in for the cloud's mobile services: runs cMobileCloudStandIn on the port of the setting
// "Port" with the account of the settings "Login", "Password" and "Patient" until Enter is pressed.
using System;
using System.Configuration;

namespace MobileCloudStandIn
{
    public static class Program
    {
        public static void Main()
        {
            var loSettings = ConfigurationManager.AppSettings;
            using (var loServer = new cMobileCloudStandIn(int.Parse(loSettings["Port"])))
            {
                loServer.AddAccount(loSettings["Login"], loSettings["Password"], loSettings["Patient"]);
                Console.WriteLine("Mobile services at " + loServer.RootUrl + " (user defaults key ServerURL); Enter ends.");
                Console.ReadLine();
            }
        }
    }
}
