namespace Valrolin.mylife.Data.Desktop.CloudServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CloudServiceReference.IMylifeCloudService")]
    public interface IMylifeCloudService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeCloudService/GetValrolinDistributorList", ReplyAction="http://tempuri.org/IMylifeCloudService/GetValrolinDistributorListResponse")]
        string GetValrolinDistributorList(string authToken, System.DateTime lastUpdate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeCloudService/GetValrolinDistributorList", ReplyAction="http://tempuri.org/IMylifeCloudService/GetValrolinDistributorListResponse")]
        System.Threading.Tasks.Task<string> GetValrolinDistributorListAsync(string authToken, System.DateTime lastUpdate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeCloudService/CheckForUpdate", ReplyAction="http://tempuri.org/IMylifeCloudService/CheckForUpdateResponse")]
        string CheckForUpdate(string authToken, int appPlatform, string appVersion, string language);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeCloudService/CheckForUpdate", ReplyAction="http://tempuri.org/IMylifeCloudService/CheckForUpdateResponse")]
        System.Threading.Tasks.Task<string> CheckForUpdateAsync(string authToken, int appPlatform, string appVersion, string language);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeCloudService/InviteUser", ReplyAction="http://tempuri.org/IMylifeCloudService/InviteUserResponse")]
        bool InviteUser(string emailAddress, string lastName, string firstName, string ptLanguage, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeCloudService/InviteUser", ReplyAction="http://tempuri.org/IMylifeCloudService/InviteUserResponse")]
        System.Threading.Tasks.Task<bool> InviteUserAsync(string emailAddress, string lastName, string firstName, string ptLanguage, string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeCloudService/IsVersionBlocked", ReplyAction="http://tempuri.org/IMylifeCloudService/IsVersionBlockedResponse")]
        bool IsVersionBlocked(int appPlatformId, string appVersion, string language);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeCloudService/IsVersionBlocked", ReplyAction="http://tempuri.org/IMylifeCloudService/IsVersionBlockedResponse")]
        System.Threading.Tasks.Task<bool> IsVersionBlockedAsync(int appPlatformId, string appVersion, string language);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeCloudService/GetCountrySelectorUrl", ReplyAction="http://tempuri.org/IMylifeCloudService/GetCountrySelectorUrlResponse")]
        string GetCountrySelectorUrl();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeCloudService/GetCountrySelectorUrl", ReplyAction="http://tempuri.org/IMylifeCloudService/GetCountrySelectorUrlResponse")]
        System.Threading.Tasks.Task<string> GetCountrySelectorUrlAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeCloudService/SendSupportDetails", ReplyAction="http://tempuri.org/IMylifeCloudService/SendSupportDetailsResponse")]
        string SendSupportDetails(byte[] logFile, byte[] settingsFile, string parameter, int platform, string country);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeCloudService/SendSupportDetails", ReplyAction="http://tempuri.org/IMylifeCloudService/SendSupportDetailsResponse")]
        System.Threading.Tasks.Task<string> SendSupportDetailsAsync(byte[] logFile, byte[] settingsFile, string parameter, int platform, string country);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeCloudService/CheckForLanguageUpdate", ReplyAction="http://tempuri.org/IMylifeCloudService/CheckForLanguageUpdateResponse")]
        string CheckForLanguageUpdate(int platform, string version, System.DateTime lastUpdate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeCloudService/CheckForLanguageUpdate", ReplyAction="http://tempuri.org/IMylifeCloudService/CheckForLanguageUpdateResponse")]
        System.Threading.Tasks.Task<string> CheckForLanguageUpdateAsync(int platform, string version, System.DateTime lastUpdate);
    }
}
