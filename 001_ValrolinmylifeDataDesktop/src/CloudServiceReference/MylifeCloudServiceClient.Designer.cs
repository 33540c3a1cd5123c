namespace Valrolin.mylife.Data.Desktop.CloudServiceReference {
  using System;
  
  
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  public class MylifeCloudServiceClient : System.ServiceModel.ClientBase<IMylifeCloudService>, IMylifeCloudService {
    
    public MylifeCloudServiceClient() {
    }
    
    public MylifeCloudServiceClient(string endpointConfigurationName) : 
        base(endpointConfigurationName) {
    }
    
    public MylifeCloudServiceClient(string endpointConfigurationName, string remoteAddress) : 
        base(endpointConfigurationName, remoteAddress) {
    }
    
    public MylifeCloudServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
        base(endpointConfigurationName, remoteAddress) {
    }
    
    public MylifeCloudServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
        base(binding, remoteAddress) {
    }
    
    public string GetValrolinDistributorList(string authToken, System.DateTime lastUpdate) {
      return base.Channel.GetValrolinDistributorList(authToken, lastUpdate);
    }
    
    public System.Threading.Tasks.Task<string> GetValrolinDistributorListAsync(string authToken, System.DateTime lastUpdate) {
      return base.Channel.GetValrolinDistributorListAsync(authToken, lastUpdate);
    }
    
    public string CheckForUpdate(string authToken, int appPlatform, string appVersion, string language) {
      return base.Channel.CheckForUpdate(authToken, appPlatform, appVersion, language);
    }
    
    public System.Threading.Tasks.Task<string> CheckForUpdateAsync(string authToken, int appPlatform, string appVersion, string language) {
      return base.Channel.CheckForUpdateAsync(authToken, appPlatform, appVersion, language);
    }
    
    public bool InviteUser(string emailAddress, string lastName, string firstName, string ptLanguage, string authToken) {
      return base.Channel.InviteUser(emailAddress, lastName, firstName, ptLanguage, authToken);
    }
    
    public System.Threading.Tasks.Task<bool> InviteUserAsync(string emailAddress, string lastName, string firstName, string ptLanguage, string authToken) {
      return base.Channel.InviteUserAsync(emailAddress, lastName, firstName, ptLanguage, authToken);
    }
    
    public bool IsVersionBlocked(int appPlatformId, string appVersion, string language) {
      return base.Channel.IsVersionBlocked(appPlatformId, appVersion, language);
    }
    
    public System.Threading.Tasks.Task<bool> IsVersionBlockedAsync(int appPlatformId, string appVersion, string language) {
      return base.Channel.IsVersionBlockedAsync(appPlatformId, appVersion, language);
    }
    
    public string GetCountrySelectorUrl() {
      return base.Channel.GetCountrySelectorUrl();
    }
    
    public System.Threading.Tasks.Task<string> GetCountrySelectorUrlAsync() {
      return base.Channel.GetCountrySelectorUrlAsync();
    }
    
    public string SendSupportDetails(byte[] logFile, byte[] settingsFile, string parameter, int platform, string country) {
      return base.Channel.SendSupportDetails(logFile, settingsFile, parameter, platform, country);
    }
    
    public System.Threading.Tasks.Task<string> SendSupportDetailsAsync(byte[] logFile, byte[] settingsFile, string parameter, int platform, string country) {
      return base.Channel.SendSupportDetailsAsync(logFile, settingsFile, parameter, platform, country);
    }
    
    public string CheckForLanguageUpdate(int platform, string version, System.DateTime lastUpdate) {
      return base.Channel.CheckForLanguageUpdate(platform, version, lastUpdate);
    }
    
    public System.Threading.Tasks.Task<string> CheckForLanguageUpdateAsync(int platform, string version, System.DateTime lastUpdate) {
      return base.Channel.CheckForLanguageUpdateAsync(platform, version, lastUpdate);
    }
  }
}
