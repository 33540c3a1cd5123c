namespace Valrolin.mylife.Data.Desktop.AuthServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="AuthServiceReference.IMylifeAuthService")]
    public interface IMylifeAuthService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeAuthService/Login", ReplyAction="http://tempuri.org/IMylifeAuthService/LoginResponse")]
        string Login(int appPlatform, string appVersion, string user, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeAuthService/Login", ReplyAction="http://tempuri.org/IMylifeAuthService/LoginResponse")]
        System.Threading.Tasks.Task<string> LoginAsync(int appPlatform, string appVersion, string user, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeAuthService/Logout", ReplyAction="http://tempuri.org/IMylifeAuthService/LogoutResponse")]
        void Logout(string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeAuthService/Logout", ReplyAction="http://tempuri.org/IMylifeAuthService/LogoutResponse")]
        System.Threading.Tasks.Task LogoutAsync(string authToken);
    }
    
}
