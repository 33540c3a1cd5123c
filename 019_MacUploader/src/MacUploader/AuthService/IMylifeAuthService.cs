/*
 * Describes a WCF contract for logging in and out of an auth service. Login and Logout each exist
 * as a blocking call and as a Begin/End pair carrying the same Action, so both forms reach one
 * server operation.
 */
#pragma warning disable 1591

namespace MacUploader.AuthService {
    /// <summary>
    /// ConfigurationName is the name an endpoint's contract setting in client configuration must
    /// match.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Namespace="MacUploader.AuthService", ConfigurationName="IMylifeAuthService")]
    public interface IMylifeAuthService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeAuthService/Login", ReplyAction="http://tempuri.org/IMylifeAuthService/LoginResponse")]
        string Login(int appPlatform, string appVersion, string user, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeAuthService/Login", ReplyAction="http://tempuri.org/IMylifeAuthService/LoginResponse", AsyncPattern=true)]
        System.IAsyncResult BeginLogin(int appPlatform, string appVersion, string user, string password, System.AsyncCallback asyncCallback, object userState);
        
        /// <summary>
        /// Has no attribute of its own; WCF pairs it with BeginLogin by name, and it must receive
        /// that call's IAsyncResult.
        /// </summary>
        string EndLogin(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeAuthService/Logout", ReplyAction="http://tempuri.org/IMylifeAuthService/LogoutResponse")]
        void Logout(string authToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMylifeAuthService/Logout", ReplyAction="http://tempuri.org/IMylifeAuthService/LogoutResponse", AsyncPattern=true)]
        System.IAsyncResult BeginLogout(string authToken, System.AsyncCallback asyncCallback, object userState);
        
        void EndLogout(System.IAsyncResult result);
    }
}
#pragma warning restore 1591
