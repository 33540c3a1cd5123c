namespace Valrolin.mylife.WebService.Data.UserLocationService {
    using System.Runtime.Serialization;
    using System;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.Serialization.DataContractAttribute(Name="cServiceUrl", Namespace="http://schemas.datacontract.org/2004/07/Valrolin.mylife.WebService.UserLoca" +
        "tionService.Models")]
    public class cServiceUrl : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RestServiceBaseUrlField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SoapServiceBaseUrlField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RestServiceBaseUrl {
            get {
                return this.RestServiceBaseUrlField;
            }
            set {
                if ((object.ReferenceEquals(this.RestServiceBaseUrlField, value) != true)) {
                    this.RestServiceBaseUrlField = value;
                    this.RaisePropertyChanged("RestServiceBaseUrl");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SoapServiceBaseUrl {
            get {
                return this.SoapServiceBaseUrlField;
            }
            set {
                if ((object.ReferenceEquals(this.SoapServiceBaseUrlField, value) != true)) {
                    this.SoapServiceBaseUrlField = value;
                    this.RaisePropertyChanged("SoapServiceBaseUrl");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace Valrolin.mylife.WebService.Data.UserLocationService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class UserLocationServiceClient : System.ServiceModel.ClientBase<IUserLocationService>, IUserLocationService {
        
        public UserLocationServiceClient() {
        }
        
        public UserLocationServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public UserLocationServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UserLocationServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UserLocationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool UserExists(string login) {
            return base.Channel.UserExists(login);
        }
        
        public System.Threading.Tasks.Task<bool> UserExistsAsync(string login) {
            return base.Channel.UserExistsAsync(login);
        }
        
        public string GetUserServer(string login) {
            return base.Channel.GetUserServer(login);
        }
        
        public System.Threading.Tasks.Task<string> GetUserServerAsync(string login) {
            return base.Channel.GetUserServerAsync(login);
        }
        
        public Valrolin.mylife.WebService.Data.UserLocationService.cServiceUrl GetUserServerUrls(string login) {
            return base.Channel.GetUserServerUrls(login);
        }
        
        public System.Threading.Tasks.Task<Valrolin.mylife.WebService.Data.UserLocationService.cServiceUrl> GetUserServerUrlsAsync(string login) {
            return base.Channel.GetUserServerUrlsAsync(login);
        }
        
        public string GetUser(string login) {
            return base.Channel.GetUser(login);
        }
        
        public System.Threading.Tasks.Task<string> GetUserAsync(string login) {
            return base.Channel.GetUserAsync(login);
        }
        
        public bool AddUser(string login, string country) {
            return base.Channel.AddUser(login, country);
        }
        
        public System.Threading.Tasks.Task<bool> AddUserAsync(string login, string country) {
            return base.Channel.AddUserAsync(login, country);
        }
        
        public string GetCountry(string country) {
            return base.Channel.GetCountry(country);
        }
        
        public System.Threading.Tasks.Task<string> GetCountryAsync(string country) {
            return base.Channel.GetCountryAsync(country);
        }
        
        public string GetCountry20(string country) {
            return base.Channel.GetCountry20(country);
        }
        
        public System.Threading.Tasks.Task<string> GetCountry20Async(string country) {
            return base.Channel.GetCountry20Async(country);
        }
        
        public void DeleteUser(string id) {
            base.Channel.DeleteUser(id);
        }
        
        public System.Threading.Tasks.Task DeleteUserAsync(string id) {
            return base.Channel.DeleteUserAsync(id);
        }
        
        public void UpdateLoginByUsername(string ptOldUsername, string ptNewUsername) {
            base.Channel.UpdateLoginByUsername(ptOldUsername, ptNewUsername);
        }
        
        public System.Threading.Tasks.Task UpdateLoginByUsernameAsync(string ptOldUsername, string ptNewUsername) {
            return base.Channel.UpdateLoginByUsernameAsync(ptOldUsername, ptNewUsername);
        }
    }
}
