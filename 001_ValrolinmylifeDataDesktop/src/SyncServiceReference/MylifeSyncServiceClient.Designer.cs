namespace Valrolin.mylife.Data.Desktop.SyncServiceReference {
  using System;
  
  
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  public class MylifeSyncServiceClient : System.ServiceModel.ClientBase<IMylifeSyncService>, IMylifeSyncService {
    
    public MylifeSyncServiceClient() {
    }
    
    public MylifeSyncServiceClient(string endpointConfigurationName) : 
        base(endpointConfigurationName) {
    }
    
    public MylifeSyncServiceClient(string endpointConfigurationName, string remoteAddress) : 
        base(endpointConfigurationName, remoteAddress) {
    }
    
    public MylifeSyncServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
        base(endpointConfigurationName, remoteAddress) {
    }
    
    public MylifeSyncServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
        base(binding, remoteAddress) {
    }
    
    public string StartSynchronization(System.Guid patientId, System.DateTime lastSync, System.DateTime localTime, string authToken) {
      return base.Channel.StartSynchronization(patientId, lastSync, localTime, authToken);
    }
    
    public System.Threading.Tasks.Task<string> StartSynchronizationAsync(System.Guid patientId, System.DateTime lastSync, System.DateTime localTime, string authToken) {
      return base.Channel.StartSynchronizationAsync(patientId, lastSync, localTime, authToken);
    }
    
    public byte[] SyncEvents(System.Guid patientId, string month, byte[] localEvents, string authToken) {
      return base.Channel.SyncEvents(patientId, month, localEvents, authToken);
    }
    
    public System.Threading.Tasks.Task<byte[]> SyncEventsAsync(System.Guid patientId, string month, byte[] localEvents, string authToken) {
      return base.Channel.SyncEventsAsync(patientId, month, localEvents, authToken);
    }
    
    public string SyncPatientList(System.Guid[] patientsToDelete, System.Guid[] patientIds, string authToken) {
      return base.Channel.SyncPatientList(patientsToDelete, patientIds, authToken);
    }
    
    public System.Threading.Tasks.Task<string> SyncPatientListAsync(System.Guid[] patientsToDelete, System.Guid[] patientIds, string authToken) {
      return base.Channel.SyncPatientListAsync(patientsToDelete, patientIds, authToken);
    }
    
    public byte[] SyncPumpSettings(System.Guid patientId, byte[] localPumpSettings, string authToken) {
      return base.Channel.SyncPumpSettings(patientId, localPumpSettings, authToken);
    }
    
    public System.Threading.Tasks.Task<byte[]> SyncPumpSettingsAsync(System.Guid patientId, byte[] localPumpSettings, string authToken) {
      return base.Channel.SyncPumpSettingsAsync(patientId, localPumpSettings, authToken);
    }
    
    public void SendPatient(byte[] patientFile, string authToken) {
      base.Channel.SendPatient(patientFile, authToken);
    }
    
    public System.Threading.Tasks.Task SendPatientAsync(byte[] patientFile, string authToken) {
      return base.Channel.SendPatientAsync(patientFile, authToken);
    }
    
    public byte[] GetPatient(System.Guid patientId, string authToken) {
      return base.Channel.GetPatient(patientId, authToken);
    }
    
    public System.Threading.Tasks.Task<byte[]> GetPatientAsync(System.Guid patientId, string authToken) {
      return base.Channel.GetPatientAsync(patientId, authToken);
    }
    
    public string CreatePatient(byte[] patientFile, string authToken) {
      return base.Channel.CreatePatient(patientFile, authToken);
    }
    
    public System.Threading.Tasks.Task<string> CreatePatientAsync(byte[] patientFile, string authToken) {
      return base.Channel.CreatePatientAsync(patientFile, authToken);
    }
    
    public string CreatePatientByCredentials(byte[] patientFile, string username, string password, int plattform, string version) {
      return base.Channel.CreatePatientByCredentials(patientFile, username, password, plattform, version);
    }
    
    public System.Threading.Tasks.Task<string> CreatePatientByCredentialsAsync(byte[] patientFile, string username, string password, int plattform, string version) {
      return base.Channel.CreatePatientByCredentialsAsync(patientFile, username, password, plattform, version);
    }
    
    public string GetLastYpsopumpSetting15(System.Guid patientId, string serialNumber, string authToken) {
      return base.Channel.GetLastYpsopumpSetting15(patientId, serialNumber, authToken);
    }
    
    public System.Threading.Tasks.Task<string> GetLastYpsopumpSetting15Async(System.Guid patientId, string serialNumber, string authToken) {
      return base.Channel.GetLastYpsopumpSetting15Async(patientId, serialNumber, authToken);
    }
    
    public string GetLastYpsopumpSetting11(System.Guid patientId, string serialNumber, string authToken) {
      return base.Channel.GetLastYpsopumpSetting11(patientId, serialNumber, authToken);
    }
    
    public System.Threading.Tasks.Task<string> GetLastYpsopumpSetting11Async(System.Guid patientId, string serialNumber, string authToken) {
      return base.Channel.GetLastYpsopumpSetting11Async(patientId, serialNumber, authToken);
    }
    
    public void SendYpsopumpData15(System.Guid patientId, Data.EntitiesWS.cQuarovoPumpImportData15DTO importData, string authToken) {
      base.Channel.SendYpsopumpData15(patientId, importData, authToken);
    }
    
    public System.Threading.Tasks.Task SendYpsopumpData15Async(System.Guid patientId, Data.EntitiesWS.cQuarovoPumpImportData15DTO importData, string authToken) {
      return base.Channel.SendYpsopumpData15Async(patientId, importData, authToken);
    }
    
    public void SendYpsopumpData11(System.Guid patientId, Data.EntitiesWS.cQuarovoPumpImportData15DTO importData, string authToken) {
      base.Channel.SendYpsopumpData11(patientId, importData, authToken);
    }
    
    public System.Threading.Tasks.Task SendYpsopumpData11Async(System.Guid patientId, Data.EntitiesWS.cQuarovoPumpImportData15DTO importData, string authToken) {
      return base.Channel.SendYpsopumpData11Async(patientId, importData, authToken);
    }
  }
}
