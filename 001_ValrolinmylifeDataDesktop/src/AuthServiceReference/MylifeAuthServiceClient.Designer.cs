namespace Valrolin.mylife.Data.Desktop.AuthServiceReference {
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  public class MylifeAuthServiceClient : System.ServiceModel.ClientBase<IMylifeAuthService>, IMylifeAuthService {
    
    public MylifeAuthServiceClient() {
    }
    
    public MylifeAuthServiceClient(string endpointConfigurationName) : 
        base(endpointConfigurationName) {
    }
    
    public MylifeAuthServiceClient(string endpointConfigurationName, string remoteAddress) : 
        base(endpointConfigurationName, remoteAddress) {
    }
    
    public MylifeAuthServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
        base(endpointConfigurationName, remoteAddress) {
    }
    
    public MylifeAuthServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
        base(binding, remoteAddress) {
    }
    
    public string Login(int appPlatform, string appVersion, string user, string password) {
      return base.Channel.Login(appPlatform, appVersion, user, password);
    }
    
    public System.Threading.Tasks.Task<string> LoginAsync(int appPlatform, string appVersion, string user, string password) {
      return base.Channel.LoginAsync(appPlatform, appVersion, user, password);
    }
    
    public void Logout(string authToken) {
      base.Channel.Logout(authToken);
    }
    
    public System.Threading.Tasks.Task LogoutAsync(string authToken) {
      return base.Channel.LogoutAsync(authToken);
    }
  }
}
