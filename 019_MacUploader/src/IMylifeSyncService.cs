#pragma warning disable 1591

using System;
using System.ServiceModel;
using Valrolin.mylife.Data.EntitiesWS;


[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(ConfigurationName="IMylifeSyncService")]
public interface IMylifeSyncService {
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMylifeSyncService/StartSynchronization", ReplyAction="http://tempuri.org/IMylifeSyncService/StartSynchronizationResponse")]
    System.IAsyncResult BeginStartSynchronization(System.Guid patientId, System.DateTime lastSync, System.DateTime localTime, string authToken, System.AsyncCallback callback, object asyncState);
    
    string EndStartSynchronization(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMylifeSyncService/SyncEvents", ReplyAction="http://tempuri.org/IMylifeSyncService/SyncEventsResponse")]
    System.IAsyncResult BeginSyncEvents(System.Guid patientId, string month, byte[] localEvents, string authToken, System.AsyncCallback callback, object asyncState);
    
    byte[] EndSyncEvents(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMylifeSyncService/SyncPatientList", ReplyAction="http://tempuri.org/IMylifeSyncService/SyncPatientListResponse")]
    System.IAsyncResult BeginSyncPatientList(System.Guid[] patientsToDelete, System.Guid[] patientIds, string authToken, System.AsyncCallback callback, object asyncState);
    
    string EndSyncPatientList(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMylifeSyncService/GetPatientNames", ReplyAction="http://tempuri.org/IMylifeSyncService/GetPatientNamesResponse")]
    System.IAsyncResult BeginGetPatientNames(string ptAuthToken, System.AsyncCallback callback, object asyncState);
    
    string EndGetPatientNames(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMylifeSyncService/SyncPumpSettings", ReplyAction="http://tempuri.org/IMylifeSyncService/SyncPumpSettingsResponse")]
    System.IAsyncResult BeginSyncPumpSettings(System.Guid patientId, byte[] localPumpSettings, string authToken, System.AsyncCallback callback, object asyncState);
    
    byte[] EndSyncPumpSettings(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMylifeSyncService/SendPatient", ReplyAction="http://tempuri.org/IMylifeSyncService/SendPatientResponse")]
    System.IAsyncResult BeginSendPatient(byte[] patientFile, string authToken, System.AsyncCallback callback, object asyncState);
    
    void EndSendPatient(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMylifeSyncService/GetPatient", ReplyAction="http://tempuri.org/IMylifeSyncService/GetPatientResponse")]
    System.IAsyncResult BeginGetPatient(System.Guid patientId, string authToken, System.AsyncCallback callback, object asyncState);
    
    byte[] EndGetPatient(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMylifeSyncService/CreatePatient", ReplyAction="http://tempuri.org/IMylifeSyncService/CreatePatientResponse")]
    System.IAsyncResult BeginCreatePatient(byte[] patientFile, string authToken, System.AsyncCallback callback, object asyncState);
    
    string EndCreatePatient(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMylifeSyncService/CreatePatientByCredentials", ReplyAction="http://tempuri.org/IMylifeSyncService/CreatePatientByCredentialsResponse")]
    System.IAsyncResult BeginCreatePatientByCredentials(byte[] patientFile, string username, string password, int plattform, string version, System.AsyncCallback callback, object asyncState);
    
    string EndCreatePatientByCredentials(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMylifeSyncService/GetLastYpsopumpSetting15", ReplyAction="http://tempuri.org/IMylifeSyncService/GetLastYpsopumpSetting15Response")]
    System.IAsyncResult BeginGetLastYpsopumpSetting15(System.Guid patientId, string serialNumber, string authToken, System.AsyncCallback callback, object asyncState);
    
    string EndGetLastYpsopumpSetting15(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMylifeSyncService/GetLastYpsopumpSetting11", ReplyAction="http://tempuri.org/IMylifeSyncService/GetLastYpsopumpSetting11Response")]
    System.IAsyncResult BeginGetLastYpsopumpSetting11(System.Guid patientId, string serialNumber, string authToken, System.AsyncCallback callback, object asyncState);
    
    string EndGetLastYpsopumpSetting11(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMylifeSyncService/SendYpsopumpData15", ReplyAction="http://tempuri.org/IMylifeSyncService/SendYpsopumpData15Response")]
    System.IAsyncResult BeginSendYpsopumpData15(System.Guid patientId, Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData15DTO importData, string authToken, System.AsyncCallback callback, object asyncState);
    
    void EndSendYpsopumpData15(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMylifeSyncService/SendYPImportData15WithService", ReplyAction="http://tempuri.org/IMylifeSyncService/SendYPImportData15WithServiceResponse")]
    System.IAsyncResult BeginSendYPImportData15WithService(System.Guid poPatientId, Valrolin.mylife.Data.EntitiesWS.cYPImportData15WithServiceDTO poImportData, string ptAuthToken, System.AsyncCallback callback, object asyncState);
    
    void EndSendYPImportData15WithService(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMylifeSyncService/SendYpsopumpData11", ReplyAction="http://tempuri.org/IMylifeSyncService/SendYpsopumpData11Response")]
    System.IAsyncResult BeginSendYpsopumpData11(System.Guid patientId, Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData11DTO importData, string authToken, System.AsyncCallback callback, object asyncState);
    
    void EndSendYpsopumpData11(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMylifeSyncService/AddDevice", ReplyAction="http://tempuri.org/IMylifeSyncService/AddDeviceResponse")]
    System.IAsyncResult BeginAddDevice(string ptDevice, string ptAuthToken, System.AsyncCallback callback, object asyncState);
    
    bool EndAddDevice(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMylifeSyncService/SendUnioData", ReplyAction="http://tempuri.org/IMylifeSyncService/SendUnioDataResponse")]
    System.IAsyncResult BeginSendUnioData(System.Guid patientId, string importData, string authToken, System.AsyncCallback callback, object asyncState);
    
    void EndSendUnioData(System.IAsyncResult result);
}
#pragma warning restore 1591
