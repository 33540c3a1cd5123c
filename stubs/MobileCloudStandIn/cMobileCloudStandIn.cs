// Stand-in for the cloud's mobile services that the Mac uploader (019) calls over SOAP
// (BasicHttpBinding): MylifeMobileAuthService, MylifeMobileCloudService, MobileUserLocationService
// and MylifeMobileSyncService. It serves them from one ServiceHost on loopback, keeps the accounts
// and patients it is given and stores what is sent to it, from which it answers a pump's last settings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace MobileCloudStandIn
{
    [ServiceContract(Name = "IMylifeAuthService", Namespace = "MacUploader.AuthService")]
    public interface IMylifeAuthService
    {
        [OperationContract(Action = "http://tempuri.org/IMylifeAuthService/Login", ReplyAction = "http://tempuri.org/IMylifeAuthService/LoginResponse")]
        string Login(int appPlatform, string appVersion, string user, string password);
    }

    [ServiceContract(Name = "IMylifeCloudService")]
    public interface IMylifeCloudService
    {
        [OperationContract]
        string GetCountrySelectorUrl();

        [OperationContract]
        string CheckForUpdate(string authToken, int appPlatform, string appVersion, string language);
    }

    [ServiceContract(Name = "IUserLocationService")]
    public interface IUserLocationService
    {
        [OperationContract]
        bool UserExists(string login);

        [OperationContract]
        string GetUserServer(string login);
    }

    [ServiceContract(Name = "IMylifeSyncService")]
    public interface IMylifeSyncService
    {
        [OperationContract]
        string GetPatientNames(string ptAuthToken);

        [OperationContract]
        bool AddDevice(string ptDevice, string ptAuthToken);

        [OperationContract]
        string GetLastYpsopumpSetting11(Guid patientId, string serialNumber, string authToken);

        [OperationContract]
        string GetLastYpsopumpSetting15(Guid patientId, string serialNumber, string authToken);

        [OperationContract]
        void SendYpsopumpData11(Guid patientId, XmlNode[] importData, string authToken);

        [OperationContract]
        void SendYpsopumpData15(Guid patientId, XmlNode[] importData, string authToken);

        [OperationContract]
        void SendYPImportData15WithService(Guid poPatientId, XmlNode[] poImportData, string ptAuthToken);

        [OperationContract]
        void SendUnioData(Guid patientId, string importData, string authToken);
    }

    /// <summary>
    /// One upload as it arrived: the patient, the operation and the data sent (XML or text).
    /// </summary>
    public class cUpload
    {
        public Guid PatientId { get; set; }
        public string Operation { get; set; }
        public string Data { get; set; }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class cMobileCloudStandIn : IMylifeAuthService, IMylifeCloudService, IUserLocationService, IMylifeSyncService, IDisposable
    {
        private class cAccount
        {
            public string Password;
            public Guid UserId = Guid.NewGuid();
            public string AuthToken = Guid.NewGuid().ToString("N");
            public JArray Patients = new JArray();
        }

        private readonly object moLock = new object();
        private readonly Dictionary<string, cAccount> moAccounts = new Dictionary<string, cAccount>(StringComparer.OrdinalIgnoreCase);
        private readonly ServiceHost[] moHosts;

        public List<cUpload> Uploads { get; } = new List<cUpload>();

        /// <summary>
        /// The server's root, e.g. http://localhost:8731; every service lies under it as on the cloud.
        /// </summary>
        public string RootUrl { get; }

        public cMobileCloudStandIn(int piPort)
        {
            RootUrl = "http://localhost:" + piPort;
            var loBinding = new BasicHttpBinding { MaxReceivedMessageSize = 10485760, MaxBufferSize = 10485760 };
            // One host per service, each at its own address as on the cloud.
            moHosts = new[]
            {
                Host(typeof(IMylifeAuthService), loBinding, "/mylifeAuthService/MylifeMobileAuthService.svc"),
                Host(typeof(IMylifeCloudService), loBinding, "/mylifeCloudService/MylifeMobileCloudService.svc"),
                Host(typeof(IUserLocationService), loBinding, "/UserLocationService/MobileUserLocationService.svc"),
                Host(typeof(IMylifeSyncService), loBinding, "/mylifeSyncService/MylifeMobileSyncService.svc"),
            };
        }

        private ServiceHost Host(Type poContract, BasicHttpBinding poBinding, string ptPath)
        {
            var loHost = new ServiceHost(this, new Uri(RootUrl + ptPath));
            loHost.AddServiceEndpoint(poContract, poBinding, "");
            loHost.Open();
            return loHost;
        }

        /// <summary>
        /// Opens an account with patients named "First Last"; returns the patients' ids.
        /// </summary>
        public Guid[] AddAccount(string ptLogin, string ptPassword, params string[] paPatientNames)
        {
            var loAccount = new cAccount { Password = ptPassword };
            foreach (var ltName in paPatientNames)
            {
                var laParts = ltName.Split(new[] { ' ' }, 2);
                loAccount.Patients.Add(new JObject
                {
                    ["PatientId"] = Guid.NewGuid(), ["UserId"] = loAccount.UserId,
                    ["FirstName"] = laParts[0], ["LastName"] = laParts.Length > 1 ? laParts[1] : "", ["Devices"] = new JArray()
                });
            }
            lock (moLock) { moAccounts[ptLogin] = loAccount; }
            return loAccount.Patients.Select(p => (Guid)p["PatientId"]).ToArray();
        }

        public string UpdateInfo { get; set; } = "";

        private cAccount AccountOf(string ptAuthToken)
        {
            lock (moLock)
            {
                var loAccount = moAccounts.Values.FirstOrDefault(a => a.AuthToken == ptAuthToken);
                if (loAccount == null)
                    throw new FaultException("UserNotAuthenticated");
                return loAccount;
            }
        }

        private void Store(Guid poPatientId, string ptOperation, string ptData)
        {
            lock (moLock) { Uploads.Add(new cUpload { PatientId = poPatientId, Operation = ptOperation, Data = ptData }); }
        }

        public string Login(int appPlatform, string appVersion, string user, string password)
        {
            lock (moLock)
            {
                if (!moAccounts.TryGetValue(user ?? "", out var loAccount) || loAccount.Password != password)
                    throw new FaultException("UserNotAuthenticated");
                return new JObject { ["UserId"] = loAccount.UserId, ["AuthToken"] = loAccount.AuthToken }.ToString();
            }
        }

        public string GetCountrySelectorUrl() { return RootUrl; }

        public string CheckForUpdate(string authToken, int appPlatform, string appVersion, string language) { return UpdateInfo; }

        public bool UserExists(string login) { lock (moLock) { return moAccounts.ContainsKey(login ?? ""); } }

        public string GetUserServer(string login) { return RootUrl; }

        public string GetPatientNames(string ptAuthToken)
        {
            lock (moLock) { return AccountOf(ptAuthToken).Patients.ToString(); }
        }

        public bool AddDevice(string ptDevice, string ptAuthToken)
        {
            var loDevice = JObject.Parse(ptDevice);
            lock (moLock)
            {
                var loPatient = AccountOf(ptAuthToken).Patients.FirstOrDefault(p => (Guid)p["PatientId"] == (Guid)loDevice["PatientId"]);
                if (loPatient == null)
                    return false;
                ((JArray)loPatient["Devices"]).Add(loDevice);
                return true;
            }
        }

        public string GetLastYpsopumpSetting11(Guid patientId, string serialNumber, string authToken)
        {
            AccountOf(authToken);
            return LastSettings(patientId, serialNumber, 6, new[] { "SendYpsopumpData11" },
                "Alerts", "LastAlertCounterNumber", "Events", "LastEventCounterNumber");
        }

        public string GetLastYpsopumpSetting15(Guid patientId, string serialNumber, string authToken)
        {
            AccountOf(authToken);
            return LastSettings(patientId, serialNumber, 11, new[] { "SendYpsopumpData15", "SendYPImportData15WithService" },
                "Alerts", "LastAlertSequenceNumber", "Events", "LastEventSequenceNumber", "SystemEntries", "LastSystemSequenceNumber");
        }

        /// <summary>
        /// The last settings of a pump, from its uploads for the patient: for each history (pairs of
        /// history element and settings key) the counter of the newest entry uploaded, read as two
        /// bytes at piCounterOffset (histories come newest first); null when the pump uploaded
        /// nothing, so the next read-out is a full one.
        /// </summary>
        private string LastSettings(Guid poPatientId, string ptSerialNumber, int piCounterOffset, string[] paOperations, params string[] paHistoryAndKey)
        {
            List<XElement> loUploads;
            lock (moLock)
            {
                loUploads = Uploads.Where(u => u.PatientId == poPatientId && paOperations.Contains(u.Operation))
                    .Select(u => XElement.Parse("<Upload>" + u.Data + "</Upload>"))
                    .Where(x => BitConverter.ToInt32(Convert.FromBase64String(Member(x, "SerialNumber").Value), 0).ToString() == ptSerialNumber)
                    .Reverse().ToList();
            }
            if (loUploads.Count == 0)
                return null;

            var loSettings = new JObject();
            for (int i = 0; i + 1 < paHistoryAndKey.Length; i += 2)
            {
                var loNewest = loUploads.Select(x => Member(x, paHistoryAndKey[i])?.Elements().FirstOrDefault()).FirstOrDefault(e => e != null);
                loSettings[paHistoryAndKey[i + 1]] = loNewest == null ? 0 : BitConverter.ToUInt16(Convert.FromBase64String(loNewest.Value), piCounterOffset);
            }
            return loSettings.ToString();
        }

        private static XElement Member(XElement poUpload, string ptName)
        {
            return poUpload.Elements().FirstOrDefault(e => e.Name.LocalName == ptName);
        }

        public void SendYpsopumpData11(Guid patientId, XmlNode[] importData, string authToken)
        {
            AccountOf(authToken);
            Store(patientId, "SendYpsopumpData11", string.Concat(importData.Select(n => n.OuterXml)));
        }

        public void SendYpsopumpData15(Guid patientId, XmlNode[] importData, string authToken)
        {
            AccountOf(authToken);
            Store(patientId, "SendYpsopumpData15", string.Concat(importData.Select(n => n.OuterXml)));
        }

        public void SendYPImportData15WithService(Guid poPatientId, XmlNode[] poImportData, string ptAuthToken)
        {
            AccountOf(ptAuthToken);
            Store(poPatientId, "SendYPImportData15WithService", string.Concat(poImportData.Select(n => n.OuterXml)));
        }

        public void SendUnioData(Guid patientId, string importData, string authToken)
        {
            AccountOf(authToken);
            Store(patientId, "SendUnioData", importData);
        }

        public void Dispose()
        {
            foreach (var loHost in moHosts) loHost.Close();
        }
    }
}
