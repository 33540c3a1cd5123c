/*
 * Wraps the WCF user location service. The constructor reads CountrySelectorAddress from app
 * settings, appends the service path to build the endpoint and picks a named binding by the
 * address scheme. Every public method runs through CallService, which creates a fresh client per
 * call, invokes one delegate and closes the client on success or aborts it on failure. No client
 * outlives a single call.
 */
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.ServiceModel;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.WebService.Data.Models;
using Valrolin.mylife.WebService.Data.UserLocationService;

namespace Valrolin.mylife.WebService.Data.Proxy
{
    public class cUserLocationServiceProxy
    {
        #region members

        private EndpointAddress moServiceAddress;
        private System.ServiceModel.Channels.Binding moWSBindingMTOM;

        #endregion

        #region constructor

        public cUserLocationServiceProxy()
        {
            //user location service
            aLogger.LogInfo(this, "Determining CountrySelector Adress... ");

            // If the setting is missing this is null; the log line below handles that, but the
            // ToLower call further down would then throw.
            string lsCountrySelectorAddress = GetCountrySelectorAddress();

            aLogger.LogInfo(this, "CountrySelector Adress " + ((string.IsNullOrWhiteSpace(lsCountrySelectorAddress))
                ? "not found" : "is: " + lsCountrySelectorAddress));

            try
            {
                // Only informational: any exception opening the machine configuration is logged
                // and the constructor carries on.
                aLogger.LogInfo(this, "configuration file is used from " + ConfigurationManager.OpenMachineConfiguration().FilePath);
            }
            catch (Exception)
            {
                aLogger.LogInfo(this, "location from machine configuration could not be determined.");
            }

            moServiceAddress = new EndpointAddress(lsCountrySelectorAddress + "/UserLocationService/UserLocationService.svc");

            if (lsCountrySelectorAddress.ToLower().StartsWith(Uri.UriSchemeHttps))

                moWSBindingMTOM = new WSHttpBinding("WSHttpsBindingMTOM");

            else
                moWSBindingMTOM = new WSHttpBinding("WSHttpBindingMTOM");
        }
        #endregion

        #region public methods

        public static string GetCountrySelectorAddress()
        {
            // Checked first so a missing key returns null instead of failing on ToString.
            if (ConfigurationManager.AppSettings["CountrySelectorAddress"] == null)
            {
                return null;
            }
            return ConfigurationManager.AppSettings["CountrySelectorAddress"].ToString();
        }

        /// <summary>
        /// A fresh client per call; CallService closes it, or aborts it on failure.
        /// </summary>
        private UserLocationServiceClient GetServiceClient()
        {
            return new UserLocationServiceClient(moWSBindingMTOM, moServiceAddress);
        }

        /// <summary>
        /// Close sits inside the try, so an error thrown by Close itself also aborts the client;
        /// the bare throw keeps the original stack trace.
        /// </summary>
        private T CallService<T>(Func<UserLocationServiceClient, T> pfCall)
        {
            UserLocationServiceClient loClient = GetServiceClient();
            try
            {
                T loResult = pfCall(loClient);
                loClient.Close();
                return loResult;
            }
            catch
            {
                loClient.Abort();
                throw;
            }
        }

        #endregion

        #region public methods

        public bool AddUser(cMylifeUser poUser)
        {
            return CallService(c => c.AddUser(poUser.Username, poUser.Country));
        }

        public bool CountrySelectorUserExists(string ptUser)
        {
            return CallService(c => c.UserExists(ptUser));
        }

        public string GetUser(string ptUsername)
        {
            return CallService(c => c.GetUser(ptUsername));
        }

        public string GeCountryByName(string ptCountry)
        {
            return CallService(c => c.GetCountry(ptCountry));
        }

        public cServiceUrl GetUserServerUrls(string ptUser)
        {
            return CallService(c => c.GetUserServerUrls(ptUser));
        }

        public void DeleteUserAccountByUsername(string ptUsername)
        {
            CallService(c =>
            {
                // Two remote calls on one client: the JSON from GetUser is deserialized to get the
                // user's Guid Id, which DeleteUser takes as a string. Any failure aborts the
                // client and propagates.
                cCsUser loUser = JsonConvert.DeserializeObject<cCsUser>(c.GetUser(ptUsername));
                c.DeleteUser(loUser.Id.ToString());
                return true;
            });
        }

        public void UpdateLoginByUsername(string ptOldUsername, string ptNewUsername)
        {
            // The true result only satisfies CallService's Func signature and is discarded.
            CallService(c => { c.UpdateLoginByUsername(ptOldUsername, ptNewUsername); return true; });
        }

        #endregion
    }
}
