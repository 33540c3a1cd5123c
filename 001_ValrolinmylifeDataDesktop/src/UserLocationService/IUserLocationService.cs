namespace Valrolin.mylife.Data.Desktop.UserLocationService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="UserLocationService.IUserLocationService")]
    public interface IUserLocationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/UserExists", ReplyAction="http://tempuri.org/IUserLocationService/UserExistsResponse")]
        bool UserExists(string login);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/UserExists", ReplyAction="http://tempuri.org/IUserLocationService/UserExistsResponse")]
        System.Threading.Tasks.Task<bool> UserExistsAsync(string login);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/GetUserServer", ReplyAction="http://tempuri.org/IUserLocationService/GetUserServerResponse")]
        string GetUserServer(string login);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/GetUserServer", ReplyAction="http://tempuri.org/IUserLocationService/GetUserServerResponse")]
        System.Threading.Tasks.Task<string> GetUserServerAsync(string login);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/GetUserServerUrls", ReplyAction="http://tempuri.org/IUserLocationService/GetUserServerUrlsResponse")]
        Valrolin.mylife.Data.Desktop.UserLocationService.cServiceUrl GetUserServerUrls(string login);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/GetUserServerUrls", ReplyAction="http://tempuri.org/IUserLocationService/GetUserServerUrlsResponse")]
        System.Threading.Tasks.Task<Valrolin.mylife.Data.Desktop.UserLocationService.cServiceUrl> GetUserServerUrlsAsync(string login);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/GetUser", ReplyAction="http://tempuri.org/IUserLocationService/GetUserResponse")]
        string GetUser(string login);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/GetUser", ReplyAction="http://tempuri.org/IUserLocationService/GetUserResponse")]
        System.Threading.Tasks.Task<string> GetUserAsync(string login);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/GetUser20", ReplyAction="http://tempuri.org/IUserLocationService/GetUser20Response")]
        string GetUser20(string login);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/GetUser20", ReplyAction="http://tempuri.org/IUserLocationService/GetUser20Response")]
        System.Threading.Tasks.Task<string> GetUser20Async(string login);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/AddUser", ReplyAction="http://tempuri.org/IUserLocationService/AddUserResponse")]
        bool AddUser(string login, string country);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/AddUser", ReplyAction="http://tempuri.org/IUserLocationService/AddUserResponse")]
        System.Threading.Tasks.Task<bool> AddUserAsync(string login, string country);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/GetCountry", ReplyAction="http://tempuri.org/IUserLocationService/GetCountryResponse")]
        string GetCountry(string country);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/GetCountry", ReplyAction="http://tempuri.org/IUserLocationService/GetCountryResponse")]
        System.Threading.Tasks.Task<string> GetCountryAsync(string country);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/GetCountry20", ReplyAction="http://tempuri.org/IUserLocationService/GetCountry20Response")]
        string GetCountry20(string country);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/GetCountry20", ReplyAction="http://tempuri.org/IUserLocationService/GetCountry20Response")]
        System.Threading.Tasks.Task<string> GetCountry20Async(string country);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/DeleteUser", ReplyAction="http://tempuri.org/IUserLocationService/DeleteUserResponse")]
        void DeleteUser(string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/DeleteUser", ReplyAction="http://tempuri.org/IUserLocationService/DeleteUserResponse")]
        System.Threading.Tasks.Task DeleteUserAsync(string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/UpdateLoginByUsername", ReplyAction="http://tempuri.org/IUserLocationService/UpdateLoginByUsernameResponse")]
        void UpdateLoginByUsername(string ptOldUsername, string ptNewUsername);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUserLocationService/UpdateLoginByUsername", ReplyAction="http://tempuri.org/IUserLocationService/UpdateLoginByUsernameResponse")]
        System.Threading.Tasks.Task UpdateLoginByUsernameAsync(string ptOldUsername, string ptNewUsername);
    }
}
