// Stand-in for the cloud the desktop program (001) syncs with. It serves on loopback, over
// WSHttpBinding (security None, text encoding), the operations 001 calls on MylifeAuthService,
// MylifeCloudService, UserLocationService and MylifeSyncService, and over plain HTTP the two REST
// calls of 016 (/api/v1/Auth, /api/v1/CGMReading) one port above. Sign-in knows the accounts it is given; Sync
// keeps the patient files, event months and pump settings clients send and hands them back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valrolin.mylife.Apps.Services.RestCloud.Utils;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;

namespace CloudServer
{
    [ServiceContract(Name = "IMylifeAuthService")]
    public interface IMylifeAuthService
    {
        [OperationContract]
        string Login(int appPlatform, string appVersion, string user, string password);

        [OperationContract]
        void Logout(string authToken);
    }

    [ServiceContract(Name = "IMylifeCloudService")]
    public interface IMylifeCloudService
    {
        [OperationContract]
        string GetValrolinDistributorList(string authToken, DateTime lastUpdate);

        [OperationContract]
        string CheckForUpdate(string authToken, int appPlatform, string appVersion, string language);

        [OperationContract]
        bool InviteUser(string emailAddress, string lastName, string firstName, string ptLanguage, string authToken);

        [OperationContract]
        string GetCountrySelectorUrl();

        [OperationContract]
        string SendSupportDetails(byte[] logFile, byte[] settingsFile, string parameter, int platform, string country);

        [OperationContract]
        string CheckForLanguageUpdate(int platform, string version, DateTime lastUpdate);
    }

    [ServiceContract(Name = "IUserLocationService")]
    public interface IUserLocationService
    {
        [OperationContract]
        string GetUserServer(string login);

        [OperationContract]
        string GetCountry(string country);

        [OperationContract]
        string GetCountry20(string country);
    }

    [ServiceContract(Name = "IMylifeSyncService")]
    public interface IMylifeSyncService
    {
        [OperationContract]
        string StartSynchronization(Guid patientId, DateTime lastSync, DateTime localTime, string authToken);

        [OperationContract]
        byte[] SyncEvents(Guid patientId, string month, byte[] localEvents, string authToken);

        [OperationContract]
        string SyncPatientList(Guid[] patientsToDelete, Guid[] patientIds, string authToken);

        [OperationContract]
        byte[] SyncPumpSettings(Guid patientId, byte[] localPumpSettings, string authToken);

        [OperationContract]
        void SendPatient(byte[] patientFile, string authToken);

        [OperationContract]
        byte[] GetPatient(Guid patientId, string authToken);

        [OperationContract]
        string CreatePatient(byte[] patientFile, string authToken);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class cCloudServer : IMylifeAuthService, IMylifeCloudService, IUserLocationService, IMylifeSyncService, System.ServiceModel.Dispatcher.IErrorHandler, IDisposable
    {
        private class cAccount
        {
            public string Password;
            public Guid UserId = Guid.NewGuid();
            public string AuthToken = Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// One stored file (patient profile, event month or pump settings) and when it last came in.
        /// </summary>
        private class cFile
        {
            public byte[] Data;
            public DateTime Changed;
        }

        private class cPatient
        {
            public Guid OwnerId;
            public cFile Profile;
            public cFile PumpSettings;
            public Dictionary<string, cFile> Months = new Dictionary<string, cFile>();
        }

        private readonly object moLock = new object();
        private readonly Dictionary<string, cAccount> moAccounts = new Dictionary<string, cAccount>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Guid, cPatient> moPatients = new Dictionary<Guid, cPatient>();
        private readonly ServiceHost[] moHosts;
        private readonly HttpListener moRestListener;

        /// <summary>
        /// The server's root, e.g. http://localhost:50203; every service lies under it as on the cloud.
        /// </summary>
        public string RootUrl { get; }

        /// <summary>
        /// The REST cloud's root, one port above RootUrl (the SOAP hosts hold RootUrl's port).
        /// </summary>
        public string RestUrl { get; }

        /// <summary>
        /// What the Cloud service answers: distributor list (JSON), update info, language packs (JSON).
        /// </summary>
        public string Distributors { get; set; } = "[]";
        public string UpdateInfo { get; set; } = "";
        public string LanguagePacks { get; set; } = "";

        /// <summary>
        /// The REST cloud's CGM secret (as the client's) and the readings it hands out (JSON list).
        /// </summary>
        public string CgmSecretKey { get; set; } = "PLACEHOLDER_CGM_SECRET_KEY_32B!!";
        public string CgmReadings { get; set; } = "[]";

        public cCloudServer(int piPort)
        {
            RootUrl = "http://localhost:" + piPort;
            RestUrl = "http://localhost:" + (piPort + 1);
            var loBinding = new WSHttpBinding(SecurityMode.None) { MessageEncoding = WSMessageEncoding.Text, MaxReceivedMessageSize = 67108864 };
            loBinding.ReaderQuotas.MaxArrayLength = 67108864;
            moHosts = new[]
            {
                Host(typeof(IMylifeAuthService), loBinding, "/mylifeAuthService/MylifeAuthService.svc"),
                Host(typeof(IMylifeCloudService), loBinding, "/mylifeCloudService/MylifeCloudService.svc"),
                Host(typeof(IUserLocationService), loBinding, "/UserLocationService/UserLocationService.svc"),
                Host(typeof(IMylifeSyncService), loBinding, "/mylifeSyncService/MylifeSyncService.svc"),
            };
            moRestListener = new HttpListener();
            moRestListener.Prefixes.Add(RestUrl + "/api/v1/");
            moRestListener.Start();
            new Thread(ServeRest) { IsBackground = true }.Start();
        }

        private ServiceHost Host(Type poContract, WSHttpBinding poBinding, string ptPath)
        {
            var loHost = new ServiceHost(this, new Uri(RootUrl + ptPath));
            loHost.AddServiceEndpoint(poContract, poBinding, "");
            loHost.Open();
            foreach (System.ServiceModel.Dispatcher.ChannelDispatcher loDispatcher in loHost.ChannelDispatchers)
                loDispatcher.ErrorHandlers.Add(this);
            return loHost;
        }

        public void AddAccount(string ptLogin, string ptPassword)
        {
            lock (moLock) { moAccounts[ptLogin] = new cAccount { Password = ptPassword }; }
        }

        /// <summary>
        /// The online ids of the patients the server holds.
        /// </summary>
        public Guid[] PatientIds
        {
            get { lock (moLock) { return moPatients.Keys.ToArray(); } }
        }

        private cAccount AccountOf(string ptAuthToken)
        {
            lock (moLock)
            {
                var loAccount = moAccounts.Values.FirstOrDefault(a => a.AuthToken == ptAuthToken);
                if (loAccount == null)
                    throw new FaultException("not authenticated", new FaultCode("UserNotAuthenticated"));
                return loAccount;
            }
        }

        private cPatient PatientOf(Guid poPatientId, string ptAuthToken)
        {
            var loAccount = AccountOf(ptAuthToken);
            lock (moLock)
            {
                if (!moPatients.TryGetValue(poPatientId, out var loPatient) || loPatient.OwnerId != loAccount.UserId)
                    throw new FaultException("unknown patient", new FaultCode("PatientNotFound"));
                return loPatient;
            }
        }

        private static cFile Keep(byte[] paData)
        {
            return new cFile { Data = paData, Changed = DateTime.UtcNow };
        }

        #region Auth

        public string Login(int appPlatform, string appVersion, string user, string password)
        {
            lock (moLock)
            {
                if (!moAccounts.TryGetValue(user ?? "", out var loAccount) || loAccount.Password != password)
                    throw new FaultException("wrong credentials for user " + user, new FaultCode("WrongCredentials"));
                return new JObject { ["UserId"] = loAccount.UserId, ["AuthToken"] = loAccount.AuthToken }.ToString();
            }
        }

        public void Logout(string authToken) { }

        #endregion

        #region Cloud and UserLocation

        public string GetValrolinDistributorList(string authToken, DateTime lastUpdate) { return Distributors; }

        public string CheckForUpdate(string authToken, int appPlatform, string appVersion, string language) { return UpdateInfo; }

        public bool InviteUser(string emailAddress, string lastName, string firstName, string ptLanguage, string authToken) { AccountOf(authToken); return true; }

        public string GetCountrySelectorUrl() { return RootUrl; }

        public string SendSupportDetails(byte[] logFile, byte[] settingsFile, string parameter, int platform, string country) { return "TICKET-" + Guid.NewGuid().ToString("N").Substring(0, 8); }

        public string CheckForLanguageUpdate(int platform, string version, DateTime lastUpdate) { return LanguagePacks; }

        public string GetUserServer(string login) { return RootUrl; }

        public string GetCountry(string country) { return new JObject { ["Name"] = country, ["IsoAlpha2"] = "XX" }.ToString(); }

        public string GetCountry20(string country) { return new JObject { ["Name"] = country, ["IsoAlpha2"] = "XX", ["RestServiceUrl"] = RestUrl }.ToString(); }

        #endregion

        #region Sync

        /// <summary>
        /// Lists the files changed since lastSync as the client names them: "profile_&lt;id&gt;_"
        /// and "&lt;id&gt;_YYYY_MM_".
        /// </summary>
        public string StartSynchronization(Guid patientId, DateTime lastSync, DateTime localTime, string authToken)
        {
            var loPatient = PatientOf(patientId, authToken);
            var loLastSync = lastSync.Kind == DateTimeKind.Local ? lastSync.ToUniversalTime() : lastSync;
            var loChanged = new List<string>();
            lock (moLock)
            {
                if (loPatient.Profile != null && loPatient.Profile.Changed > loLastSync)
                    loChanged.Add("profile_" + patientId + "_");
                foreach (var loMonth in loPatient.Months.Where(m => m.Value.Changed > loLastSync))
                    loChanged.Add(patientId + "_" + loMonth.Key.Substring(0, 4) + "_" + loMonth.Key.Substring(4, 2) + "_");
            }
            return new JObject { ["ServerTime"] = DateTime.UtcNow, ["FilesWithChanges"] = new JArray(loChanged), ["Access"] = 2 }.ToString();
        }

        public byte[] SyncEvents(Guid patientId, string month, byte[] localEvents, string authToken)
        {
            var loPatient = PatientOf(patientId, authToken);
            lock (moLock)
            {
                if (localEvents != null)
                    loPatient.Months[month] = Keep(localEvents);
                return loPatient.Months.TryGetValue(month, out var loFile) ? loFile.Data : null;
            }
        }

        public byte[] SyncPumpSettings(Guid patientId, byte[] localPumpSettings, string authToken)
        {
            var loPatient = PatientOf(patientId, authToken);
            lock (moLock)
            {
                if (localPumpSettings != null)
                    loPatient.PumpSettings = Keep(localPumpSettings);
                return loPatient.PumpSettings?.Data;
            }
        }

        public string CreatePatient(byte[] patientFile, string authToken)
        {
            var loAccount = AccountOf(authToken);
            var loOnlineId = Guid.NewGuid();
            // As the cloud does, the stored profile carries the online ids from now on.
            using (var loArchive = new cZipArchiveProfile(patientFile))
            {
                var loPatientDTO = loArchive.ZipEntryPatient.GetObject();
                loPatientDTO.OnlineId = loOnlineId;
                loPatientDTO.OnlineUserId = loAccount.UserId;
                loArchive.ZipEntryPatient.PutObject(loPatientDTO);
                patientFile = loArchive.ToByteArray();
            }
            lock (moLock) { moPatients[loOnlineId] = new cPatient { OwnerId = loAccount.UserId, Profile = Keep(patientFile) }; }
            return new JObject { ["OnlinePatientId"] = loOnlineId, ["OnlineUserId"] = loAccount.UserId, ["ServerDateTimeAfterCreationUTC"] = DateTime.UtcNow }.ToString();
        }

        /// <summary>
        /// The patient file (the client's own format, read with 008) names the online id it is for.
        /// </summary>
        public void SendPatient(byte[] patientFile, string authToken)
        {
            cZipArchiveProfile.ReadPatientFile(patientFile, out var loPatientDTO, out _, out _, out _);
            var loPatient = PatientOf(loPatientDTO.OnlineId, authToken);
            lock (moLock) { loPatient.Profile = Keep(patientFile); }
        }

        public byte[] GetPatient(Guid patientId, string authToken)
        {
            var loPatient = PatientOf(patientId, authToken);
            lock (moLock) { return loPatient.Profile.Data; }
        }

        /// <summary>
        /// Rights for every patient of the account (IsNew when the client did not list it) and a
        /// deletion for each listed patient the server no longer holds.
        /// </summary>
        public string SyncPatientList(Guid[] patientsToDelete, Guid[] patientIds, string authToken)
        {
            var loAccount = AccountOf(authToken);
            var loRights = new JArray();
            lock (moLock)
            {
                foreach (var loId in patientsToDelete ?? new Guid[0])
                    if (moPatients.TryGetValue(loId, out var loPatient) && loPatient.OwnerId == loAccount.UserId)
                        moPatients.Remove(loId);
                foreach (var loEntry in moPatients.Where(p => p.Value.OwnerId == loAccount.UserId))
                    loRights.Add(new JObject { ["PatientId"] = loEntry.Key, ["Access"] = 0, ["IsNew"] = !(patientIds ?? new Guid[0]).Contains(loEntry.Key) });
                foreach (var loId in (patientIds ?? new Guid[0]).Where(id => !moPatients.ContainsKey(id)))
                    loRights.Add(new JObject { ["PatientId"] = loId, ["Deleted"] = true });
            }
            return loRights.ToString();
        }

        #endregion

        #region REST

        private void ServeRest()
        {
            while (moRestListener.IsListening)
            {
                HttpListenerContext loContext;
                try { loContext = moRestListener.GetContext(); }
                catch (Exception) { return; }

                string ltAnswer;
                if (loContext.Request.Url.AbsolutePath.EndsWith("/Auth"))
                {
                    ltAnswer = new JObject { ["data"] = new JObject { ["token"] = Guid.NewGuid().ToString("N") }, ["succeeded"] = true }.ToString();
                }
                else
                {
                    var loCrypto = new cCryptoRijndaelService();
                    string ltIV = loCrypto.ProvideInitializationVector(128, 256);
                    byte[] laCipher = loCrypto.EncryptStringToBytes(CgmReadings, Encoding.UTF8.GetBytes(CgmSecretKey), Convert.FromBase64String(ltIV), 128, 256);
                    ltAnswer = new JObject { ["data"] = ltIV + Convert.ToBase64String(laCipher), ["succeeded"] = true }.ToString();
                }

                byte[] laAnswer = Encoding.UTF8.GetBytes(ltAnswer);
                loContext.Response.ContentType = "application/json";
                loContext.Response.OutputStream.Write(laAnswer, 0, laAnswer.Length);
                loContext.Response.Close();
            }
        }

        #endregion

        /// <summary>
        /// Sends a FaultException with its own code (Mono's host would send a generic fault).
        /// </summary>
        public void ProvideFault(Exception poError, System.ServiceModel.Channels.MessageVersion poVersion, ref System.ServiceModel.Channels.Message poFault)
        {
            if (poError is FaultException loFault)
                poFault = System.ServiceModel.Channels.Message.CreateMessage(poVersion, loFault.CreateMessageFault(), loFault.Action);
        }

        public bool HandleError(Exception poError) { return true; }

        public void Dispose()
        {
            moRestListener.Close();
            foreach (var loHost in moHosts) loHost.Close();
        }
    }
}
