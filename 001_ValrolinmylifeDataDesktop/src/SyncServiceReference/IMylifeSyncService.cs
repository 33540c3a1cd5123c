namespace Valrolin.mylife.Data.Desktop.SyncServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SyncServiceReference.IMylifeSyncService")]
    public interface IMylifeSyncService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/StartSynchronization", ReplyAction="http://tempuri.org/IMylifeSyncService/StartSynchronizationResponse")]
        string StartSynchronization(System.Guid patientId, System.DateTime lastSync, System.DateTime localTime, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/StartSynchronization", ReplyAction="http://tempuri.org/IMylifeSyncService/StartSynchronizationResponse")]
        System.Threading.Tasks.Task<string> StartSynchronizationAsync(System.Guid patientId, System.DateTime lastSync, System.DateTime localTime, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/SyncEvents", ReplyAction="http://tempuri.org/IMylifeSyncService/SyncEventsResponse")]
        byte[] SyncEvents(System.Guid patientId, string month, byte[] localEvents, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/SyncEvents", ReplyAction="http://tempuri.org/IMylifeSyncService/SyncEventsResponse")]
        System.Threading.Tasks.Task<byte[]> SyncEventsAsync(System.Guid patientId, string month, byte[] localEvents, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/SyncPatientList", ReplyAction="http://tempuri.org/IMylifeSyncService/SyncPatientListResponse")]
        string SyncPatientList(System.Guid[] patientsToDelete, System.Guid[] patientIds, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/SyncPatientList", ReplyAction="http://tempuri.org/IMylifeSyncService/SyncPatientListResponse")]
        System.Threading.Tasks.Task<string> SyncPatientListAsync(System.Guid[] patientsToDelete, System.Guid[] patientIds, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/SyncPumpSettings", ReplyAction="http://tempuri.org/IMylifeSyncService/SyncPumpSettingsResponse")]
        byte[] SyncPumpSettings(System.Guid patientId, byte[] localPumpSettings, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/SyncPumpSettings", ReplyAction="http://tempuri.org/IMylifeSyncService/SyncPumpSettingsResponse")]
        System.Threading.Tasks.Task<byte[]> SyncPumpSettingsAsync(System.Guid patientId, byte[] localPumpSettings, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/SendPatient", ReplyAction="http://tempuri.org/IMylifeSyncService/SendPatientResponse")]
        void SendPatient(byte[] patientFile, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/SendPatient", ReplyAction="http://tempuri.org/IMylifeSyncService/SendPatientResponse")]
        System.Threading.Tasks.Task SendPatientAsync(byte[] patientFile, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/GetPatient", ReplyAction="http://tempuri.org/IMylifeSyncService/GetPatientResponse")]
        byte[] GetPatient(System.Guid patientId, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/GetPatient", ReplyAction="http://tempuri.org/IMylifeSyncService/GetPatientResponse")]
        System.Threading.Tasks.Task<byte[]> GetPatientAsync(System.Guid patientId, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/CreatePatient", ReplyAction="http://tempuri.org/IMylifeSyncService/CreatePatientResponse")]
        string CreatePatient(byte[] patientFile, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/CreatePatient", ReplyAction="http://tempuri.org/IMylifeSyncService/CreatePatientResponse")]
        System.Threading.Tasks.Task<string> CreatePatientAsync(byte[] patientFile, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/CreatePatientByCredentials", ReplyAction="http://tempuri.org/IMylifeSyncService/CreatePatientByCredentialsResponse")]
        string CreatePatientByCredentials(byte[] patientFile, string username, string password, int plattform, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/CreatePatientByCredentials", ReplyAction="http://tempuri.org/IMylifeSyncService/CreatePatientByCredentialsResponse")]
        System.Threading.Tasks.Task<string> CreatePatientByCredentialsAsync(byte[] patientFile, string username, string password, int plattform, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/GetLastYpsopumpSetting15", ReplyAction="http://tempuri.org/IMylifeSyncService/GetLastYpsopumpSetting15Response")]
        string GetLastYpsopumpSetting15(System.Guid patientId, string serialNumber, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/GetLastYpsopumpSetting15", ReplyAction="http://tempuri.org/IMylifeSyncService/GetLastYpsopumpSetting15Response")]
        System.Threading.Tasks.Task<string> GetLastYpsopumpSetting15Async(System.Guid patientId, string serialNumber, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/GetLastYpsopumpSetting11", ReplyAction="http://tempuri.org/IMylifeSyncService/GetLastYpsopumpSetting11Response")]
        string GetLastYpsopumpSetting11(System.Guid patientId, string serialNumber, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/GetLastYpsopumpSetting11", ReplyAction="http://tempuri.org/IMylifeSyncService/GetLastYpsopumpSetting11Response")]
        System.Threading.Tasks.Task<string> GetLastYpsopumpSetting11Async(System.Guid patientId, string serialNumber, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/SendYpsopumpData15", ReplyAction="http://tempuri.org/IMylifeSyncService/SendYpsopumpData15Response")]
        void SendYpsopumpData15(System.Guid patientId, Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData15DTO importData, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/SendYpsopumpData15", ReplyAction="http://tempuri.org/IMylifeSyncService/SendYpsopumpData15Response")]
        System.Threading.Tasks.Task SendYpsopumpData15Async(System.Guid patientId, Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData15DTO importData, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/SendYpsopumpData11", ReplyAction="http://tempuri.org/IMylifeSyncService/SendYpsopumpData11Response")]
        void SendYpsopumpData11(System.Guid patientId, Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData15DTO importData, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeSyncService/SendYpsopumpData11", ReplyAction="http://tempuri.org/IMylifeSyncService/SendYpsopumpData11Response")]
        System.Threading.Tasks.Task SendYpsopumpData11Async(System.Guid patientId, Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData15DTO importData, string authToken);
    }
}
