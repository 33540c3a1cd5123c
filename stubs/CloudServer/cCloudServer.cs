// Stand-in for the cloud the desktop program (001) syncs with. It serves on loopback, over
// WSHttpBinding (security None, text encoding), the operations 001 calls on MylifeAuthService,
// MylifeCloudService, UserLocationService and MylifeSyncService, and over plain HTTP the two REST
// calls of 016 (/api/v1/Auth, /api/v1/CGMReading) and the language packs one port above. Sign-in knows the
// accounts it is given; Sync keeps the patient files, event months and pump settings clients send and hands
// them back. Distributors, the offered update, countries, language packs and each account's country and CGM
// readings are read from its data folder; support uploads are written there.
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
using Valrolin.mylife.Apps.Services.RestCloud.DTO;
using Valrolin.mylife.Apps.Services.RestCloud.Utils;
using Valrolin.mylife.Core.Common;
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
            public string Login;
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
            /// <summary>
            /// The accounts mapped to the patient: its creator writes, the accounts that invited the
            /// creator's login read.
            /// </summary>
            public Dictionary<Guid, eUserAccess> Users = new Dictionary<Guid, eUserAccess>();
            public cFile Profile;
            public cFile PumpSettings;
            public Dictionary<string, cFile> Months = new Dictionary<string, cFile>();
        }

        private readonly object moLock = new object();
        private readonly Dictionary<string, cAccount> moAccounts = new Dictionary<string, cAccount>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Guid, cPatient> moPatients = new Dictionary<Guid, cPatient>();
        private readonly List<(Guid UserId, string Email, string LastName, string FirstName, string Language)> moInvitations = new List<(Guid, string, string, string, string)>();
        private readonly string msDataFolder;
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
        /// The REST cloud's CGM secret (as the client's).
        /// </summary>
        public string CgmSecretKey { get; set; } = "PLACEHOLDER_CGM_SECRET_KEY_32B!!";

        public cCloudServer(int piPort, string ptDataFolder)
        {
            msDataFolder = ptDataFolder;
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
            moRestListener.Prefixes.Add(RestUrl + "/languages/");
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
            lock (moLock) { moAccounts[ptLogin] = new cAccount { Login = ptLogin, Password = ptPassword }; }
        }

        /// <summary>
        /// A JSON file of the data folder, or null when it is not there.
        /// </summary>
        private JToken ReadData(params string[] paPath)
        {
            string ltFile = Path.Combine(msDataFolder, Path.Combine(paPath));
            return File.Exists(ltFile) ? JToken.Parse(File.ReadAllText(ltFile)) : null;
        }

        /// <summary>
        /// What the data folder holds for an account (its country and CGM readings), or null.
        /// </summary>
        private JToken AccountData(string ptLogin)
        {
            return ReadData("accounts", ptLogin + ".json");
        }

        /// <summary>
        /// The country of that name in the data folder, served here, or null.
        /// </summary>
        private JObject CountryOf(string ptName)
        {
            var loCountry = (JObject)(ReadData("countries.json") ?? new JArray()).FirstOrDefault(c => string.Equals((string)c["Name"], ptName, StringComparison.OrdinalIgnoreCase))?.DeepClone();
            if (loCountry != null)
            {
                loCountry["ServiceUrl"] = loCountry["LoginUrl"] = RootUrl;
                loCountry["RestServiceUrl"] = RestUrl;
            }
            return loCountry;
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
                if (!moPatients.TryGetValue(poPatientId, out var loPatient) || !loPatient.Users.ContainsKey(loAccount.UserId))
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

        /// <summary>
        /// The distributors edited after the client's last update.
        /// </summary>
        public string GetValrolinDistributorList(string authToken, DateTime lastUpdate)
        {
            return new JArray((ReadData("distributors.json") ?? new JArray()).Where(d => (DateTime?)d["LastEditTimeStamp"] > lastUpdate)).ToString();
        }

        /// <summary>
        /// The offered update when it is for the asking platform and newer than its version, else "".
        /// </summary>
        public string CheckForUpdate(string authToken, int appPlatform, string appVersion, string language)
        {
            var loUpdate = ReadData("update.json");
            return loUpdate != null && (int)loUpdate["Platform"] == appPlatform && new Version((string)loUpdate["Version"]) > new Version(appVersion) ? loUpdate.ToString() : "";
        }

        /// <summary>
        /// Kept until the invited login creates a patient, which the inviter may then read.
        /// </summary>
        public bool InviteUser(string emailAddress, string lastName, string firstName, string ptLanguage, string authToken)
        {
            var loAccount = AccountOf(authToken);
            lock (moLock) { moInvitations.Add((loAccount.UserId, emailAddress, lastName, firstName, ptLanguage)); }
            return true;
        }

        public string GetCountrySelectorUrl() { return RootUrl; }

        /// <summary>
        /// Keeps each upload in support/&lt;ticket&gt;/ of the data folder; tickets count up from 1.
        /// </summary>
        public string SendSupportDetails(byte[] logFile, byte[] settingsFile, string parameter, int platform, string country)
        {
            lock (moLock)
            {
                var loSupport = Directory.CreateDirectory(Path.Combine(msDataFolder, "support"));
                string ltTicket = (loSupport.GetDirectories().Length + 1).ToString();
                string ltDir = loSupport.CreateSubdirectory(ltTicket).FullName;
                File.WriteAllBytes(Path.Combine(ltDir, "Logfile.zip"), logFile);
                File.WriteAllBytes(Path.Combine(ltDir, "settings.mylife"), settingsFile);
                File.WriteAllText(Path.Combine(ltDir, "details.json"), new JObject { ["Parameters"] = parameter, ["Platform"] = platform, ["Country"] = country }.ToString());
                return ltTicket;
            }
        }

        /// <summary>
        /// The language packs (languages/&lt;culture&gt;.zip) written after the client's last update,
        /// each with the address it is fetched from.
        /// </summary>
        public string CheckForLanguageUpdate(int platform, string version, DateTime lastUpdate)
        {
            var loFolder = new DirectoryInfo(Path.Combine(msDataFolder, "languages"));
            var laPacks = loFolder.Exists ? loFolder.GetFiles("*.zip").Where(f => f.LastWriteTimeUtc > lastUpdate) : new FileInfo[0];
            return new JArray(laPacks.Select(f => new JObject { ["Language"] = Path.GetFileNameWithoutExtension(f.Name), ["ResourceUrl"] = RestUrl + "/languages/" + f.Name })).ToString();
        }

        /// <summary>
        /// The server of the login's country, or null when the login or its country is unknown here.
        /// </summary>
        public string GetUserServer(string login)
        {
            lock (moLock) { if (!moAccounts.ContainsKey(login ?? "")) return null; }
            return (string)CountryOf((string)AccountData(login)?["Country"])?["ServiceUrl"];
        }

        public string GetCountry(string country)
        {
            return (CountryOf(country) ?? throw new FaultException("unknown country " + country, new FaultCode("CountryNotFound"))).ToString();
        }

        public string GetCountry20(string country) { return GetCountry(country); }

        #endregion

        #region Sync

        /// <summary>
        /// Lists the files changed since lastSync as the client names them: "profile_&lt;id&gt;_"
        /// and "&lt;id&gt;_YYYY_MM_".
        /// </summary>
        public string StartSynchronization(Guid patientId, DateTime lastSync, DateTime localTime, string authToken)
        {
            var loPatient = PatientOf(patientId, authToken);
            var loUserId = AccountOf(authToken).UserId;
            var loLastSync = lastSync.Kind == DateTimeKind.Local ? lastSync.ToUniversalTime() : lastSync;
            var loChanged = new List<string>();
            eUserAccess loAccess;
            lock (moLock)
            {
                loAccess = loPatient.Users[loUserId];
                if (loPatient.Profile != null && loPatient.Profile.Changed > loLastSync)
                    loChanged.Add("profile_" + patientId + "_");
                foreach (var loMonth in loPatient.Months.Where(m => m.Value.Changed > loLastSync))
                    loChanged.Add(patientId + "_" + loMonth.Key.Substring(0, 4) + "_" + loMonth.Key.Substring(4, 2) + "_");
            }
            return new JObject { ["ServerTime"] = DateTime.UtcNow, ["FilesWithChanges"] = new JArray(loChanged), ["Access"] = (int)loAccess }.ToString();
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
            var loPatient = new cPatient { Profile = Keep(patientFile) };
            loPatient.Users[loAccount.UserId] = eUserAccess.eWrite;
            lock (moLock)
            {
                // As the cloud resolves pending invitations: the accounts that invited this login read it.
                foreach (var loInvitation in moInvitations.Where(i => string.Equals(i.Email, loAccount.Login, StringComparison.OrdinalIgnoreCase)))
                    loPatient.Users[loInvitation.UserId] = eUserAccess.eRead;
                moInvitations.RemoveAll(i => string.Equals(i.Email, loAccount.Login, StringComparison.OrdinalIgnoreCase));
                moPatients[loOnlineId] = loPatient;
            }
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
        /// Rights for every patient mapped to the account (IsNew when the client did not list it) and a
        /// deletion for each listed patient no longer mapped to it; a patient deleted by all its
        /// accounts is dropped.
        /// </summary>
        public string SyncPatientList(Guid[] patientsToDelete, Guid[] patientIds, string authToken)
        {
            var loAccount = AccountOf(authToken);
            var loRights = new JArray();
            lock (moLock)
            {
                foreach (var loId in patientsToDelete ?? new Guid[0])
                    if (moPatients.TryGetValue(loId, out var loPatient) && loPatient.Users.Remove(loAccount.UserId) && loPatient.Users.Count == 0)
                        moPatients.Remove(loId);
                foreach (var loEntry in moPatients.Where(p => p.Value.Users.ContainsKey(loAccount.UserId)))
                    loRights.Add(new JObject { ["PatientId"] = loEntry.Key, ["Access"] = 0, ["IsNew"] = !(patientIds ?? new Guid[0]).Contains(loEntry.Key) });
                foreach (var loId in (patientIds ?? new Guid[0]).Where(id => !moPatients.TryGetValue(id, out var p) || !p.Users.ContainsKey(loAccount.UserId)))
                    loRights.Add(new JObject { ["PatientId"] = loId, ["Deleted"] = true });
            }
            return loRights.ToString();
        }

        #endregion

        #region REST

        /// <summary>
        /// Serves the REST calls and the language packs; a failed sign-in answers 401, a missing
        /// file 404, any other failure 400.
        /// </summary>
        private void ServeRest()
        {
            while (moRestListener.IsListening)
            {
                HttpListenerContext loContext;
                try { loContext = moRestListener.GetContext(); }
                catch (Exception) { return; }

                string ltPath = loContext.Request.Url.AbsolutePath;
                byte[] laAnswer;
                try
                {
                    if (ltPath.StartsWith("/languages/"))
                        laAnswer = File.ReadAllBytes(Path.Combine(msDataFolder, "languages", Path.GetFileName(ltPath)));
                    else
                    {
                        using (var loReader = new StreamReader(loContext.Request.InputStream))
                            laAnswer = Encoding.UTF8.GetBytes(AnswerRest(ltPath, loContext.Request.Headers["Authorization"], loReader.ReadToEnd()));
                        loContext.Response.ContentType = "application/json";
                    }
                }
                catch (Exception loEx)
                {
                    loContext.Response.StatusCode = loEx is FaultException ? 401 : loEx is IOException ? 404 : 400;
                    laAnswer = Encoding.UTF8.GetBytes(new JObject { ["succeeded"] = false, ["message"] = loEx.Message }.ToString());
                }
                loContext.Response.OutputStream.Write(laAnswer, 0, laAnswer.Length);
                loContext.Response.Close();
            }
        }

        /// <summary>
        /// /Auth signs the API user in as the SOAP login does (its ID is the login, its API key the
        /// password). /CGMReading, for the API user's token, answers encrypted the readings of the
        /// account whose token the request carries, within the request's dates.
        /// </summary>
        private string AnswerRest(string ptPath, string ptAuthorization, string ptBody)
        {
            if (ptPath.EndsWith("/Auth"))
            {
                var loUser = JsonConvert.DeserializeObject<cAPIUserDto>(ptBody);
                var loToken = JObject.Parse(Login(0, "", loUser.ID.ToString(), loUser.APIKey))["AuthToken"];
                return new JObject { ["data"] = new JObject { ["token"] = loToken }, ["succeeded"] = true }.ToString();
            }
            AccountOf(ptAuthorization?.Replace("Bearer ", ""));
            var loCrypto = new cCryptoRijndaelService();
            var loRequest = cCryptoUtils.DecryptDto(JsonConvert.DeserializeObject<cEncryptedDto>(ptBody), CgmSecretKey, loCrypto);
            var laReadings = (AccountData(AccountOf(loRequest.PatientToken).Login)?["CgmReadings"] ?? new JArray())
                .Where(r => (DateTime)r["EgvSystemTime"] >= loRequest.FromDate && (DateTime)r["EgvSystemTime"] <= loRequest.ToDate);
            string ltIV = loCrypto.ProvideInitializationVector(128, 256);
            byte[] laCipher = loCrypto.EncryptStringToBytes(new JArray(laReadings).ToString(), Encoding.UTF8.GetBytes(CgmSecretKey), Convert.FromBase64String(ltIV), 128, 256);
            return new JObject { ["data"] = ltIV + Convert.ToBase64String(laCipher), ["succeeded"] = true }.ToString();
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
