[System.Diagnostics.DebuggerStepThrough]
[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
public class MylifeSyncServiceClient : System.ServiceModel.ClientBase<IMylifeSyncService>, IMylifeSyncService {
    
    private BeginOperationDelegate onBeginStartSynchronizationDelegate;
    
    private EndOperationDelegate onEndStartSynchronizationDelegate;
    
    private System.Threading.SendOrPostCallback onStartSynchronizationCompletedDelegate;
    
    private BeginOperationDelegate onBeginSyncEventsDelegate;
    
    private EndOperationDelegate onEndSyncEventsDelegate;
    
    private System.Threading.SendOrPostCallback onSyncEventsCompletedDelegate;
    
    private BeginOperationDelegate onBeginSyncPatientListDelegate;
    
    private EndOperationDelegate onEndSyncPatientListDelegate;
    
    private System.Threading.SendOrPostCallback onSyncPatientListCompletedDelegate;
    
    private BeginOperationDelegate onBeginGetPatientNamesDelegate;
    
    private EndOperationDelegate onEndGetPatientNamesDelegate;
    
    private System.Threading.SendOrPostCallback onGetPatientNamesCompletedDelegate;
    
    private BeginOperationDelegate onBeginSyncPumpSettingsDelegate;
    
    private EndOperationDelegate onEndSyncPumpSettingsDelegate;
    
    private System.Threading.SendOrPostCallback onSyncPumpSettingsCompletedDelegate;
    
    private BeginOperationDelegate onBeginSendPatientDelegate;
    
    private EndOperationDelegate onEndSendPatientDelegate;
    
    private System.Threading.SendOrPostCallback onSendPatientCompletedDelegate;
    
    private BeginOperationDelegate onBeginGetPatientDelegate;
    
    private EndOperationDelegate onEndGetPatientDelegate;
    
    private System.Threading.SendOrPostCallback onGetPatientCompletedDelegate;
    
    private BeginOperationDelegate onBeginCreatePatientDelegate;
    
    private EndOperationDelegate onEndCreatePatientDelegate;
    
    private System.Threading.SendOrPostCallback onCreatePatientCompletedDelegate;
    
    private BeginOperationDelegate onBeginCreatePatientByCredentialsDelegate;
    
    private EndOperationDelegate onEndCreatePatientByCredentialsDelegate;
    
    private System.Threading.SendOrPostCallback onCreatePatientByCredentialsCompletedDelegate;
    
    private BeginOperationDelegate onBeginGetLastYpsopumpSetting15Delegate;
    
    private EndOperationDelegate onEndGetLastYpsopumpSetting15Delegate;
    
    private System.Threading.SendOrPostCallback onGetLastYpsopumpSetting15CompletedDelegate;
    
    private BeginOperationDelegate onBeginGetLastYpsopumpSetting11Delegate;
    
    private EndOperationDelegate onEndGetLastYpsopumpSetting11Delegate;
    
    private System.Threading.SendOrPostCallback onGetLastYpsopumpSetting11CompletedDelegate;
    
    private BeginOperationDelegate onBeginSendYpsopumpData15Delegate;
    
    private EndOperationDelegate onEndSendYpsopumpData15Delegate;
    
    private System.Threading.SendOrPostCallback onSendYpsopumpData15CompletedDelegate;
    
    private BeginOperationDelegate onBeginSendYPImportData15WithServiceDelegate;
    
    private EndOperationDelegate onEndSendYPImportData15WithServiceDelegate;
    
    private System.Threading.SendOrPostCallback onSendYPImportData15WithServiceCompletedDelegate;
    
    private BeginOperationDelegate onBeginSendYpsopumpData11Delegate;
    
    private EndOperationDelegate onEndSendYpsopumpData11Delegate;
    
    private System.Threading.SendOrPostCallback onSendYpsopumpData11CompletedDelegate;
    
    private BeginOperationDelegate onBeginAddDeviceDelegate;
    
    private EndOperationDelegate onEndAddDeviceDelegate;
    
    private System.Threading.SendOrPostCallback onAddDeviceCompletedDelegate;
    
    private BeginOperationDelegate onBeginSendUnioDataDelegate;
    
    private EndOperationDelegate onEndSendUnioDataDelegate;
    
    private System.Threading.SendOrPostCallback onSendUnioDataCompletedDelegate;
    
    private BeginOperationDelegate onBeginOpenDelegate;
    
    private EndOperationDelegate onEndOpenDelegate;
    
    private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
    
    private BeginOperationDelegate onBeginCloseDelegate;
    
    private EndOperationDelegate onEndCloseDelegate;
    
    private System.Threading.SendOrPostCallback onCloseCompletedDelegate;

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

    public System.Net.CookieContainer CookieContainer {
        get {
            System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
            if ((httpCookieContainerManager != null)) {
                return httpCookieContainerManager.CookieContainer;
            }
            else {
                return null;
            }
        }
        set {
            System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
            if ((httpCookieContainerManager != null)) {
                httpCookieContainerManager.CookieContainer = value;
            }
            else {
                throw new System.InvalidOperationException("Unable to set the CookieContainer. Please make sure the binding contains an HttpCookieContainerBindingElement.");
            }
        }
    }
    
    public event System.EventHandler<StartSynchronizationCompletedEventArgs> StartSynchronizationCompleted;
    
    public event System.EventHandler<SyncEventsCompletedEventArgs> SyncEventsCompleted;
    
    public event System.EventHandler<SyncPatientListCompletedEventArgs> SyncPatientListCompleted;
    
    public event System.EventHandler<GetPatientNamesCompletedEventArgs> GetPatientNamesCompleted;
    
    public event System.EventHandler<SyncPumpSettingsCompletedEventArgs> SyncPumpSettingsCompleted;
    
    public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SendPatientCompleted;
    
    public event System.EventHandler<GetPatientCompletedEventArgs> GetPatientCompleted;
    
    public event System.EventHandler<CreatePatientCompletedEventArgs> CreatePatientCompleted;
    
    public event System.EventHandler<CreatePatientByCredentialsCompletedEventArgs> CreatePatientByCredentialsCompleted;
    
    public event System.EventHandler<GetLastYpsopumpSetting15CompletedEventArgs> GetLastYpsopumpSetting15Completed;
    
    public event System.EventHandler<GetLastYpsopumpSetting11CompletedEventArgs> GetLastYpsopumpSetting11Completed;
    
    public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SendYpsopumpData15Completed;
    
    public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SendYPImportData15WithServiceCompleted;
    
    public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SendYpsopumpData11Completed;
    
    public event System.EventHandler<AddDeviceCompletedEventArgs> AddDeviceCompleted;
    
    public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SendUnioDataCompleted;
    
    public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
    
    public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IMylifeSyncService.BeginStartSynchronization(System.Guid patientId, System.DateTime lastSync, System.DateTime localTime, string authToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginStartSynchronization(patientId, lastSync, localTime, authToken, callback, asyncState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    string IMylifeSyncService.EndStartSynchronization(System.IAsyncResult result) {
        return base.Channel.EndStartSynchronization(result);
    }

    private System.IAsyncResult OnBeginStartSynchronization(object[] inValues, System.AsyncCallback callback, object asyncState) {
        System.Guid patientId = ((System.Guid)(inValues[0]));
        System.DateTime lastSync = ((System.DateTime)(inValues[1]));
        System.DateTime localTime = ((System.DateTime)(inValues[2]));
        string authToken = ((string)(inValues[3]));
        return ((IMylifeSyncService)(this)).BeginStartSynchronization(patientId, lastSync, localTime, authToken, callback, asyncState);
    }

    private object[] OnEndStartSynchronization(System.IAsyncResult result) {
        string retVal = ((IMylifeSyncService)(this)).EndStartSynchronization(result);
        return new object[] {
                retVal};
    }

    private void OnStartSynchronizationCompleted(object state) {
        if ((this.StartSynchronizationCompleted != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.StartSynchronizationCompleted(this, new StartSynchronizationCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void StartSynchronizationAsync(System.Guid patientId, System.DateTime lastSync, System.DateTime localTime, string authToken) {
        this.StartSynchronizationAsync(patientId, lastSync, localTime, authToken, null);
    }
    
    public void StartSynchronizationAsync(System.Guid patientId, System.DateTime lastSync, System.DateTime localTime, string authToken, object userState) {
        if ((this.onBeginStartSynchronizationDelegate == null)) {
            this.onBeginStartSynchronizationDelegate = new BeginOperationDelegate(this.OnBeginStartSynchronization);
        }
        if ((this.onEndStartSynchronizationDelegate == null)) {
            this.onEndStartSynchronizationDelegate = new EndOperationDelegate(this.OnEndStartSynchronization);
        }
        if ((this.onStartSynchronizationCompletedDelegate == null)) {
            this.onStartSynchronizationCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnStartSynchronizationCompleted);
        }
        base.InvokeAsync(this.onBeginStartSynchronizationDelegate, new object[] {
                    patientId,
                    lastSync,
                    localTime,
                    authToken}, this.onEndStartSynchronizationDelegate, this.onStartSynchronizationCompletedDelegate, userState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IMylifeSyncService.BeginSyncEvents(System.Guid patientId, string month, byte[] localEvents, string authToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginSyncEvents(patientId, month, localEvents, authToken, callback, asyncState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    byte[] IMylifeSyncService.EndSyncEvents(System.IAsyncResult result) {
        return base.Channel.EndSyncEvents(result);
    }

    private System.IAsyncResult OnBeginSyncEvents(object[] inValues, System.AsyncCallback callback, object asyncState) {
        System.Guid patientId = ((System.Guid)(inValues[0]));
        string month = ((string)(inValues[1]));
        byte[] localEvents = ((byte[])(inValues[2]));
        string authToken = ((string)(inValues[3]));
        return ((IMylifeSyncService)(this)).BeginSyncEvents(patientId, month, localEvents, authToken, callback, asyncState);
    }

    private object[] OnEndSyncEvents(System.IAsyncResult result) {
        byte[] retVal = ((IMylifeSyncService)(this)).EndSyncEvents(result);
        return new object[] {
                retVal};
    }

    private void OnSyncEventsCompleted(object state) {
        if ((this.SyncEventsCompleted != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.SyncEventsCompleted(this, new SyncEventsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void SyncEventsAsync(System.Guid patientId, string month, byte[] localEvents, string authToken) {
        this.SyncEventsAsync(patientId, month, localEvents, authToken, null);
    }
    
    public void SyncEventsAsync(System.Guid patientId, string month, byte[] localEvents, string authToken, object userState) {
        if ((this.onBeginSyncEventsDelegate == null)) {
            this.onBeginSyncEventsDelegate = new BeginOperationDelegate(this.OnBeginSyncEvents);
        }
        if ((this.onEndSyncEventsDelegate == null)) {
            this.onEndSyncEventsDelegate = new EndOperationDelegate(this.OnEndSyncEvents);
        }
        if ((this.onSyncEventsCompletedDelegate == null)) {
            this.onSyncEventsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSyncEventsCompleted);
        }
        base.InvokeAsync(this.onBeginSyncEventsDelegate, new object[] {
                    patientId,
                    month,
                    localEvents,
                    authToken}, this.onEndSyncEventsDelegate, this.onSyncEventsCompletedDelegate, userState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IMylifeSyncService.BeginSyncPatientList(System.Guid[] patientsToDelete, System.Guid[] patientIds, string authToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginSyncPatientList(patientsToDelete, patientIds, authToken, callback, asyncState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    string IMylifeSyncService.EndSyncPatientList(System.IAsyncResult result) {
        return base.Channel.EndSyncPatientList(result);
    }

    private System.IAsyncResult OnBeginSyncPatientList(object[] inValues, System.AsyncCallback callback, object asyncState) {
        System.Guid[] patientsToDelete = ((System.Guid[])(inValues[0]));
        System.Guid[] patientIds = ((System.Guid[])(inValues[1]));
        string authToken = ((string)(inValues[2]));
        return ((IMylifeSyncService)(this)).BeginSyncPatientList(patientsToDelete, patientIds, authToken, callback, asyncState);
    }

    private object[] OnEndSyncPatientList(System.IAsyncResult result) {
        string retVal = ((IMylifeSyncService)(this)).EndSyncPatientList(result);
        return new object[] {
                retVal};
    }

    private void OnSyncPatientListCompleted(object state) {
        if ((this.SyncPatientListCompleted != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.SyncPatientListCompleted(this, new SyncPatientListCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void SyncPatientListAsync(System.Guid[] patientsToDelete, System.Guid[] patientIds, string authToken) {
        this.SyncPatientListAsync(patientsToDelete, patientIds, authToken, null);
    }
    
    public void SyncPatientListAsync(System.Guid[] patientsToDelete, System.Guid[] patientIds, string authToken, object userState) {
        if ((this.onBeginSyncPatientListDelegate == null)) {
            this.onBeginSyncPatientListDelegate = new BeginOperationDelegate(this.OnBeginSyncPatientList);
        }
        if ((this.onEndSyncPatientListDelegate == null)) {
            this.onEndSyncPatientListDelegate = new EndOperationDelegate(this.OnEndSyncPatientList);
        }
        if ((this.onSyncPatientListCompletedDelegate == null)) {
            this.onSyncPatientListCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSyncPatientListCompleted);
        }
        base.InvokeAsync(this.onBeginSyncPatientListDelegate, new object[] {
                    patientsToDelete,
                    patientIds,
                    authToken}, this.onEndSyncPatientListDelegate, this.onSyncPatientListCompletedDelegate, userState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IMylifeSyncService.BeginGetPatientNames(string ptAuthToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginGetPatientNames(ptAuthToken, callback, asyncState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    string IMylifeSyncService.EndGetPatientNames(System.IAsyncResult result) {
        return base.Channel.EndGetPatientNames(result);
    }

    private System.IAsyncResult OnBeginGetPatientNames(object[] inValues, System.AsyncCallback callback, object asyncState) {
        string ptAuthToken = ((string)(inValues[0]));
        return ((IMylifeSyncService)(this)).BeginGetPatientNames(ptAuthToken, callback, asyncState);
    }

    private object[] OnEndGetPatientNames(System.IAsyncResult result) {
        string retVal = ((IMylifeSyncService)(this)).EndGetPatientNames(result);
        return new object[] {
                retVal};
    }

    private void OnGetPatientNamesCompleted(object state) {
        if ((this.GetPatientNamesCompleted != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.GetPatientNamesCompleted(this, new GetPatientNamesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void GetPatientNamesAsync(string ptAuthToken) {
        this.GetPatientNamesAsync(ptAuthToken, null);
    }
    
    public void GetPatientNamesAsync(string ptAuthToken, object userState) {
        if ((this.onBeginGetPatientNamesDelegate == null)) {
            this.onBeginGetPatientNamesDelegate = new BeginOperationDelegate(this.OnBeginGetPatientNames);
        }
        if ((this.onEndGetPatientNamesDelegate == null)) {
            this.onEndGetPatientNamesDelegate = new EndOperationDelegate(this.OnEndGetPatientNames);
        }
        if ((this.onGetPatientNamesCompletedDelegate == null)) {
            this.onGetPatientNamesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetPatientNamesCompleted);
        }
        base.InvokeAsync(this.onBeginGetPatientNamesDelegate, new object[] {
                    ptAuthToken}, this.onEndGetPatientNamesDelegate, this.onGetPatientNamesCompletedDelegate, userState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IMylifeSyncService.BeginSyncPumpSettings(System.Guid patientId, byte[] localPumpSettings, string authToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginSyncPumpSettings(patientId, localPumpSettings, authToken, callback, asyncState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    byte[] IMylifeSyncService.EndSyncPumpSettings(System.IAsyncResult result) {
        return base.Channel.EndSyncPumpSettings(result);
    }

    private System.IAsyncResult OnBeginSyncPumpSettings(object[] inValues, System.AsyncCallback callback, object asyncState) {
        System.Guid patientId = ((System.Guid)(inValues[0]));
        byte[] localPumpSettings = ((byte[])(inValues[1]));
        string authToken = ((string)(inValues[2]));
        return ((IMylifeSyncService)(this)).BeginSyncPumpSettings(patientId, localPumpSettings, authToken, callback, asyncState);
    }

    private object[] OnEndSyncPumpSettings(System.IAsyncResult result) {
        byte[] retVal = ((IMylifeSyncService)(this)).EndSyncPumpSettings(result);
        return new object[] {
                retVal};
    }

    private void OnSyncPumpSettingsCompleted(object state) {
        if ((this.SyncPumpSettingsCompleted != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.SyncPumpSettingsCompleted(this, new SyncPumpSettingsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void SyncPumpSettingsAsync(System.Guid patientId, byte[] localPumpSettings, string authToken) {
        this.SyncPumpSettingsAsync(patientId, localPumpSettings, authToken, null);
    }
    
    public void SyncPumpSettingsAsync(System.Guid patientId, byte[] localPumpSettings, string authToken, object userState) {
        if ((this.onBeginSyncPumpSettingsDelegate == null)) {
            this.onBeginSyncPumpSettingsDelegate = new BeginOperationDelegate(this.OnBeginSyncPumpSettings);
        }
        if ((this.onEndSyncPumpSettingsDelegate == null)) {
            this.onEndSyncPumpSettingsDelegate = new EndOperationDelegate(this.OnEndSyncPumpSettings);
        }
        if ((this.onSyncPumpSettingsCompletedDelegate == null)) {
            this.onSyncPumpSettingsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSyncPumpSettingsCompleted);
        }
        base.InvokeAsync(this.onBeginSyncPumpSettingsDelegate, new object[] {
                    patientId,
                    localPumpSettings,
                    authToken}, this.onEndSyncPumpSettingsDelegate, this.onSyncPumpSettingsCompletedDelegate, userState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IMylifeSyncService.BeginSendPatient(byte[] patientFile, string authToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginSendPatient(patientFile, authToken, callback, asyncState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    void IMylifeSyncService.EndSendPatient(System.IAsyncResult result) {
        base.Channel.EndSendPatient(result);
    }

    private System.IAsyncResult OnBeginSendPatient(object[] inValues, System.AsyncCallback callback, object asyncState) {
        byte[] patientFile = ((byte[])(inValues[0]));
        string authToken = ((string)(inValues[1]));
        return ((IMylifeSyncService)(this)).BeginSendPatient(patientFile, authToken, callback, asyncState);
    }

    private object[] OnEndSendPatient(System.IAsyncResult result) {
        ((IMylifeSyncService)(this)).EndSendPatient(result);
        return null;
    }

    private void OnSendPatientCompleted(object state) {
        if ((this.SendPatientCompleted != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.SendPatientCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void SendPatientAsync(byte[] patientFile, string authToken) {
        this.SendPatientAsync(patientFile, authToken, null);
    }
    
    public void SendPatientAsync(byte[] patientFile, string authToken, object userState) {
        if ((this.onBeginSendPatientDelegate == null)) {
            this.onBeginSendPatientDelegate = new BeginOperationDelegate(this.OnBeginSendPatient);
        }
        if ((this.onEndSendPatientDelegate == null)) {
            this.onEndSendPatientDelegate = new EndOperationDelegate(this.OnEndSendPatient);
        }
        if ((this.onSendPatientCompletedDelegate == null)) {
            this.onSendPatientCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendPatientCompleted);
        }
        base.InvokeAsync(this.onBeginSendPatientDelegate, new object[] {
                    patientFile,
                    authToken}, this.onEndSendPatientDelegate, this.onSendPatientCompletedDelegate, userState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IMylifeSyncService.BeginGetPatient(System.Guid patientId, string authToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginGetPatient(patientId, authToken, callback, asyncState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    byte[] IMylifeSyncService.EndGetPatient(System.IAsyncResult result) {
        return base.Channel.EndGetPatient(result);
    }

    private System.IAsyncResult OnBeginGetPatient(object[] inValues, System.AsyncCallback callback, object asyncState) {
        System.Guid patientId = ((System.Guid)(inValues[0]));
        string authToken = ((string)(inValues[1]));
        return ((IMylifeSyncService)(this)).BeginGetPatient(patientId, authToken, callback, asyncState);
    }

    private object[] OnEndGetPatient(System.IAsyncResult result) {
        byte[] retVal = ((IMylifeSyncService)(this)).EndGetPatient(result);
        return new object[] {
                retVal};
    }

    private void OnGetPatientCompleted(object state) {
        if ((this.GetPatientCompleted != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.GetPatientCompleted(this, new GetPatientCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void GetPatientAsync(System.Guid patientId, string authToken) {
        this.GetPatientAsync(patientId, authToken, null);
    }
    
    public void GetPatientAsync(System.Guid patientId, string authToken, object userState) {
        if ((this.onBeginGetPatientDelegate == null)) {
            this.onBeginGetPatientDelegate = new BeginOperationDelegate(this.OnBeginGetPatient);
        }
        if ((this.onEndGetPatientDelegate == null)) {
            this.onEndGetPatientDelegate = new EndOperationDelegate(this.OnEndGetPatient);
        }
        if ((this.onGetPatientCompletedDelegate == null)) {
            this.onGetPatientCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetPatientCompleted);
        }
        base.InvokeAsync(this.onBeginGetPatientDelegate, new object[] {
                    patientId,
                    authToken}, this.onEndGetPatientDelegate, this.onGetPatientCompletedDelegate, userState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IMylifeSyncService.BeginCreatePatient(byte[] patientFile, string authToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginCreatePatient(patientFile, authToken, callback, asyncState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    string IMylifeSyncService.EndCreatePatient(System.IAsyncResult result) {
        return base.Channel.EndCreatePatient(result);
    }

    private System.IAsyncResult OnBeginCreatePatient(object[] inValues, System.AsyncCallback callback, object asyncState) {
        byte[] patientFile = ((byte[])(inValues[0]));
        string authToken = ((string)(inValues[1]));
        return ((IMylifeSyncService)(this)).BeginCreatePatient(patientFile, authToken, callback, asyncState);
    }

    private object[] OnEndCreatePatient(System.IAsyncResult result) {
        string retVal = ((IMylifeSyncService)(this)).EndCreatePatient(result);
        return new object[] {
                retVal};
    }

    private void OnCreatePatientCompleted(object state) {
        if ((this.CreatePatientCompleted != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.CreatePatientCompleted(this, new CreatePatientCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void CreatePatientAsync(byte[] patientFile, string authToken) {
        this.CreatePatientAsync(patientFile, authToken, null);
    }
    
    public void CreatePatientAsync(byte[] patientFile, string authToken, object userState) {
        if ((this.onBeginCreatePatientDelegate == null)) {
            this.onBeginCreatePatientDelegate = new BeginOperationDelegate(this.OnBeginCreatePatient);
        }
        if ((this.onEndCreatePatientDelegate == null)) {
            this.onEndCreatePatientDelegate = new EndOperationDelegate(this.OnEndCreatePatient);
        }
        if ((this.onCreatePatientCompletedDelegate == null)) {
            this.onCreatePatientCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCreatePatientCompleted);
        }
        base.InvokeAsync(this.onBeginCreatePatientDelegate, new object[] {
                    patientFile,
                    authToken}, this.onEndCreatePatientDelegate, this.onCreatePatientCompletedDelegate, userState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IMylifeSyncService.BeginCreatePatientByCredentials(byte[] patientFile, string username, string password, int plattform, string version, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginCreatePatientByCredentials(patientFile, username, password, plattform, version, callback, asyncState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    string IMylifeSyncService.EndCreatePatientByCredentials(System.IAsyncResult result) {
        return base.Channel.EndCreatePatientByCredentials(result);
    }

    private System.IAsyncResult OnBeginCreatePatientByCredentials(object[] inValues, System.AsyncCallback callback, object asyncState) {
        byte[] patientFile = ((byte[])(inValues[0]));
        string username = ((string)(inValues[1]));
        string password = ((string)(inValues[2]));
        int plattform = ((int)(inValues[3]));
        string version = ((string)(inValues[4]));
        return ((IMylifeSyncService)(this)).BeginCreatePatientByCredentials(patientFile, username, password, plattform, version, callback, asyncState);
    }

    private object[] OnEndCreatePatientByCredentials(System.IAsyncResult result) {
        string retVal = ((IMylifeSyncService)(this)).EndCreatePatientByCredentials(result);
        return new object[] {
                retVal};
    }

    private void OnCreatePatientByCredentialsCompleted(object state) {
        if ((this.CreatePatientByCredentialsCompleted != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.CreatePatientByCredentialsCompleted(this, new CreatePatientByCredentialsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void CreatePatientByCredentialsAsync(byte[] patientFile, string username, string password, int plattform, string version) {
        this.CreatePatientByCredentialsAsync(patientFile, username, password, plattform, version, null);
    }
    
    public void CreatePatientByCredentialsAsync(byte[] patientFile, string username, string password, int plattform, string version, object userState) {
        if ((this.onBeginCreatePatientByCredentialsDelegate == null)) {
            this.onBeginCreatePatientByCredentialsDelegate = new BeginOperationDelegate(this.OnBeginCreatePatientByCredentials);
        }
        if ((this.onEndCreatePatientByCredentialsDelegate == null)) {
            this.onEndCreatePatientByCredentialsDelegate = new EndOperationDelegate(this.OnEndCreatePatientByCredentials);
        }
        if ((this.onCreatePatientByCredentialsCompletedDelegate == null)) {
            this.onCreatePatientByCredentialsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCreatePatientByCredentialsCompleted);
        }
        base.InvokeAsync(this.onBeginCreatePatientByCredentialsDelegate, new object[] {
                    patientFile,
                    username,
                    password,
                    plattform,
                    version}, this.onEndCreatePatientByCredentialsDelegate, this.onCreatePatientByCredentialsCompletedDelegate, userState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IMylifeSyncService.BeginGetLastYpsopumpSetting15(System.Guid patientId, string serialNumber, string authToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginGetLastYpsopumpSetting15(patientId, serialNumber, authToken, callback, asyncState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    string IMylifeSyncService.EndGetLastYpsopumpSetting15(System.IAsyncResult result) {
        return base.Channel.EndGetLastYpsopumpSetting15(result);
    }

    private System.IAsyncResult OnBeginGetLastYpsopumpSetting15(object[] inValues, System.AsyncCallback callback, object asyncState) {
        System.Guid patientId = ((System.Guid)(inValues[0]));
        string serialNumber = ((string)(inValues[1]));
        string authToken = ((string)(inValues[2]));
        return ((IMylifeSyncService)(this)).BeginGetLastYpsopumpSetting15(patientId, serialNumber, authToken, callback, asyncState);
    }

    private object[] OnEndGetLastYpsopumpSetting15(System.IAsyncResult result) {
        string retVal = ((IMylifeSyncService)(this)).EndGetLastYpsopumpSetting15(result);
        return new object[] {
                retVal};
    }

    private void OnGetLastYpsopumpSetting15Completed(object state) {
        if ((this.GetLastYpsopumpSetting15Completed != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.GetLastYpsopumpSetting15Completed(this, new GetLastYpsopumpSetting15CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void GetLastYpsopumpSetting15Async(System.Guid patientId, string serialNumber, string authToken) {
        this.GetLastYpsopumpSetting15Async(patientId, serialNumber, authToken, null);
    }
    
    public void GetLastYpsopumpSetting15Async(System.Guid patientId, string serialNumber, string authToken, object userState) {
        if ((this.onBeginGetLastYpsopumpSetting15Delegate == null)) {
            this.onBeginGetLastYpsopumpSetting15Delegate = new BeginOperationDelegate(this.OnBeginGetLastYpsopumpSetting15);
        }
        if ((this.onEndGetLastYpsopumpSetting15Delegate == null)) {
            this.onEndGetLastYpsopumpSetting15Delegate = new EndOperationDelegate(this.OnEndGetLastYpsopumpSetting15);
        }
        if ((this.onGetLastYpsopumpSetting15CompletedDelegate == null)) {
            this.onGetLastYpsopumpSetting15CompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetLastYpsopumpSetting15Completed);
        }
        base.InvokeAsync(this.onBeginGetLastYpsopumpSetting15Delegate, new object[] {
                    patientId,
                    serialNumber,
                    authToken}, this.onEndGetLastYpsopumpSetting15Delegate, this.onGetLastYpsopumpSetting15CompletedDelegate, userState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IMylifeSyncService.BeginGetLastYpsopumpSetting11(System.Guid patientId, string serialNumber, string authToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginGetLastYpsopumpSetting11(patientId, serialNumber, authToken, callback, asyncState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    string IMylifeSyncService.EndGetLastYpsopumpSetting11(System.IAsyncResult result) {
        return base.Channel.EndGetLastYpsopumpSetting11(result);
    }

    private System.IAsyncResult OnBeginGetLastYpsopumpSetting11(object[] inValues, System.AsyncCallback callback, object asyncState) {
        System.Guid patientId = ((System.Guid)(inValues[0]));
        string serialNumber = ((string)(inValues[1]));
        string authToken = ((string)(inValues[2]));
        return ((IMylifeSyncService)(this)).BeginGetLastYpsopumpSetting11(patientId, serialNumber, authToken, callback, asyncState);
    }

    private object[] OnEndGetLastYpsopumpSetting11(System.IAsyncResult result) {
        string retVal = ((IMylifeSyncService)(this)).EndGetLastYpsopumpSetting11(result);
        return new object[] {
                retVal};
    }

    private void OnGetLastYpsopumpSetting11Completed(object state) {
        if ((this.GetLastYpsopumpSetting11Completed != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.GetLastYpsopumpSetting11Completed(this, new GetLastYpsopumpSetting11CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void GetLastYpsopumpSetting11Async(System.Guid patientId, string serialNumber, string authToken) {
        this.GetLastYpsopumpSetting11Async(patientId, serialNumber, authToken, null);
    }
    
    public void GetLastYpsopumpSetting11Async(System.Guid patientId, string serialNumber, string authToken, object userState) {
        if ((this.onBeginGetLastYpsopumpSetting11Delegate == null)) {
            this.onBeginGetLastYpsopumpSetting11Delegate = new BeginOperationDelegate(this.OnBeginGetLastYpsopumpSetting11);
        }
        if ((this.onEndGetLastYpsopumpSetting11Delegate == null)) {
            this.onEndGetLastYpsopumpSetting11Delegate = new EndOperationDelegate(this.OnEndGetLastYpsopumpSetting11);
        }
        if ((this.onGetLastYpsopumpSetting11CompletedDelegate == null)) {
            this.onGetLastYpsopumpSetting11CompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetLastYpsopumpSetting11Completed);
        }
        base.InvokeAsync(this.onBeginGetLastYpsopumpSetting11Delegate, new object[] {
                    patientId,
                    serialNumber,
                    authToken}, this.onEndGetLastYpsopumpSetting11Delegate, this.onGetLastYpsopumpSetting11CompletedDelegate, userState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IMylifeSyncService.BeginSendYpsopumpData15(System.Guid patientId, Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData15DTO importData, string authToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginSendYpsopumpData15(patientId, importData, authToken, callback, asyncState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    void IMylifeSyncService.EndSendYpsopumpData15(System.IAsyncResult result) {
        base.Channel.EndSendYpsopumpData15(result);
    }

    private System.IAsyncResult OnBeginSendYpsopumpData15(object[] inValues, System.AsyncCallback callback, object asyncState) {
        System.Guid patientId = ((System.Guid)(inValues[0]));
        Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData15DTO importData = this.cQuarovoPumpImportData15DTOConverter(((MacUploader.cQuarovoPumpImportData15DTO)(inValues[1])));
        string authToken = ((string)(inValues[2]));
        return ((IMylifeSyncService)(this)).BeginSendYpsopumpData15(patientId, importData, authToken, callback, asyncState);
    }

    private object[] OnEndSendYpsopumpData15(System.IAsyncResult result) {
        ((IMylifeSyncService)(this)).EndSendYpsopumpData15(result);
        return null;
    }

    private void OnSendYpsopumpData15Completed(object state) {
        if ((this.SendYpsopumpData15Completed != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.SendYpsopumpData15Completed(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void SendYpsopumpData15Async(System.Guid patientId, MacUploader.cQuarovoPumpImportData15DTO importData, string authToken) {
        this.SendYpsopumpData15Async(patientId, importData, authToken, null);
    }
    
    public void SendYpsopumpData15Async(System.Guid patientId, MacUploader.cQuarovoPumpImportData15DTO importData, string authToken, object userState) {
        if ((this.onBeginSendYpsopumpData15Delegate == null)) {
            this.onBeginSendYpsopumpData15Delegate = new BeginOperationDelegate(this.OnBeginSendYpsopumpData15);
        }
        if ((this.onEndSendYpsopumpData15Delegate == null)) {
            this.onEndSendYpsopumpData15Delegate = new EndOperationDelegate(this.OnEndSendYpsopumpData15);
        }
        if ((this.onSendYpsopumpData15CompletedDelegate == null)) {
            this.onSendYpsopumpData15CompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendYpsopumpData15Completed);
        }
        base.InvokeAsync(this.onBeginSendYpsopumpData15Delegate, new object[] {
                    patientId,
                    importData,
                    authToken}, this.onEndSendYpsopumpData15Delegate, this.onSendYpsopumpData15CompletedDelegate, userState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IMylifeSyncService.BeginSendYPImportData15WithService(System.Guid poPatientId, Valrolin.mylife.Data.EntitiesWS.cYPImportData15WithServiceDTO poImportData, string ptAuthToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginSendYPImportData15WithService(poPatientId, poImportData, ptAuthToken, callback, asyncState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    void IMylifeSyncService.EndSendYPImportData15WithService(System.IAsyncResult result) {
        base.Channel.EndSendYPImportData15WithService(result);
    }
    
    private Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData11DTO cQuarovoPumpImportData11DTOConverter(MacUploader.cQuarovoPumpImportData11DTO poOldPumpImportTypeClient) {
        Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData11DTO retPumpImportTypeClient;
        retPumpImportTypeClient = new Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData11DTO();
        retPumpImportTypeClient.Alerts = poOldPumpImportTypeClient.Alerts;
        retPumpImportTypeClient.Events = poOldPumpImportTypeClient.Events;
        retPumpImportTypeClient.Settings = poOldPumpImportTypeClient.Settings;
        retPumpImportTypeClient.MasterSoftwareVersion = poOldPumpImportTypeClient.MasterSoftwareVersion;
        retPumpImportTypeClient.SupervisorSoftwareVersion = poOldPumpImportTypeClient.SupervisorSoftwareVersion;
        retPumpImportTypeClient.SystemDate = poOldPumpImportTypeClient.SystemDate;
        retPumpImportTypeClient.SystemTime = poOldPumpImportTypeClient.SystemTime;
        retPumpImportTypeClient.SerialNumber = poOldPumpImportTypeClient.SerialNumber;
        return retPumpImportTypeClient;
    }

    private Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData15DTO cQuarovoPumpImportData15DTOConverter(MacUploader.cQuarovoPumpImportData15DTO poOldPumpImportTypeClient) {
        Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData15DTO retPumpImportTypeClient;
        retPumpImportTypeClient = new Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData15DTO();
        retPumpImportTypeClient.Alerts = poOldPumpImportTypeClient.Alerts;
        retPumpImportTypeClient.Events = poOldPumpImportTypeClient.Events;
        retPumpImportTypeClient.SystemEntries = poOldPumpImportTypeClient.SystemEntries;
        retPumpImportTypeClient.Settings = poOldPumpImportTypeClient.Settings;
        retPumpImportTypeClient.MasterSoftwareVersion = poOldPumpImportTypeClient.MasterSoftwareVersion;
        retPumpImportTypeClient.SupervisorSoftwareVersion = poOldPumpImportTypeClient.SupervisorSoftwareVersion;
        retPumpImportTypeClient.SystemDate = poOldPumpImportTypeClient.SystemDate;
        retPumpImportTypeClient.SystemTime = poOldPumpImportTypeClient.SystemTime;
        retPumpImportTypeClient.SerialNumber = poOldPumpImportTypeClient.SerialNumber;
        return retPumpImportTypeClient;
    }
    
    private Valrolin.mylife.Data.EntitiesWS.cYPImportData15WithServiceDTO cYPImportData15WithServiceDTOConverter(MacUploader.cYPImportData15WithServiceDTO poOldPumpImportTypeClient) {
        Valrolin.mylife.Data.EntitiesWS.cYPImportData15WithServiceDTO retPumpImportTypeClient;
        retPumpImportTypeClient = new Valrolin.mylife.Data.EntitiesWS.cYPImportData15WithServiceDTO();
        retPumpImportTypeClient.Alerts = poOldPumpImportTypeClient.Alerts;
        retPumpImportTypeClient.Events = poOldPumpImportTypeClient.Events;
        retPumpImportTypeClient.SystemEntries = poOldPumpImportTypeClient.SystemEntries;
        retPumpImportTypeClient.Settings = poOldPumpImportTypeClient.Settings;
        retPumpImportTypeClient.MasterSoftwareVersion = poOldPumpImportTypeClient.MasterSoftwareVersion;
        retPumpImportTypeClient.SupervisorSoftwareVersion = poOldPumpImportTypeClient.SupervisorSoftwareVersion;
        retPumpImportTypeClient.SystemDate = poOldPumpImportTypeClient.SystemDate;
        retPumpImportTypeClient.SystemTime = poOldPumpImportTypeClient.SystemTime;
        retPumpImportTypeClient.SerialNumber = poOldPumpImportTypeClient.SerialNumber;
        retPumpImportTypeClient.HistoryServiceVersion = poOldPumpImportTypeClient.HistoryServiceVersion;
        retPumpImportTypeClient.PumpBaseServiceVersion = poOldPumpImportTypeClient.PumpBaseServiceVersion;
        retPumpImportTypeClient.SettingsServiceVersion = poOldPumpImportTypeClient.SettingsServiceVersion;
        return retPumpImportTypeClient;
    }

    private System.IAsyncResult OnBeginSendYPImportData15WithService(object[] inValues, System.AsyncCallback callback, object asyncState) {
        System.Guid poPatientId = ((System.Guid)(inValues[0]));
        Valrolin.mylife.Data.EntitiesWS.cYPImportData15WithServiceDTO poImportData = this.cYPImportData15WithServiceDTOConverter(((MacUploader.cYPImportData15WithServiceDTO)(inValues[1])));
        string ptAuthToken = ((string)(inValues[2]));
        return ((IMylifeSyncService)(this)).BeginSendYPImportData15WithService(poPatientId, poImportData, ptAuthToken, callback, asyncState);
    }

    private object[] OnEndSendYPImportData15WithService(System.IAsyncResult result) {
        ((IMylifeSyncService)(this)).EndSendYPImportData15WithService(result);
        return null;
    }

    private void OnSendYPImportData15WithServiceCompleted(object state) {
        if ((this.SendYPImportData15WithServiceCompleted != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.SendYPImportData15WithServiceCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void SendYPImportData15WithServiceAsync(System.Guid poPatientId, MacUploader.cYPImportData15WithServiceDTO poImportData, string ptAuthToken) {
        this.SendYPImportData15WithServiceAsync(poPatientId, poImportData, ptAuthToken, null);
    }
    
    public void SendYPImportData15WithServiceAsync(System.Guid poPatientId,MacUploader.cYPImportData15WithServiceDTO poImportData, string ptAuthToken, object userState) {
        if ((this.onBeginSendYPImportData15WithServiceDelegate == null)) {
            this.onBeginSendYPImportData15WithServiceDelegate = new BeginOperationDelegate(this.OnBeginSendYPImportData15WithService);
        }
        if ((this.onEndSendYPImportData15WithServiceDelegate == null)) {
            this.onEndSendYPImportData15WithServiceDelegate = new EndOperationDelegate(this.OnEndSendYPImportData15WithService);
        }
        if ((this.onSendYPImportData15WithServiceCompletedDelegate == null)) {
            this.onSendYPImportData15WithServiceCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendYPImportData15WithServiceCompleted);
        }
        base.InvokeAsync(this.onBeginSendYPImportData15WithServiceDelegate, new object[] {
                    poPatientId,
                    poImportData,
                    ptAuthToken}, this.onEndSendYPImportData15WithServiceDelegate, this.onSendYPImportData15WithServiceCompletedDelegate, userState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IMylifeSyncService.BeginSendYpsopumpData11(System.Guid patientId, Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData11DTO importData, string authToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginSendYpsopumpData11(patientId, importData, authToken, callback, asyncState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    void IMylifeSyncService.EndSendYpsopumpData11(System.IAsyncResult result) {
        base.Channel.EndSendYpsopumpData11(result);
    }

    private System.IAsyncResult OnBeginSendYpsopumpData11(object[] inValues, System.AsyncCallback callback, object asyncState) {
        System.Guid patientId = ((System.Guid)(inValues[0]));
        Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData11DTO importData = this.cQuarovoPumpImportData11DTOConverter(((MacUploader.cQuarovoPumpImportData11DTO)(inValues[1])));
        string authToken = ((string)(inValues[2]));
        return ((IMylifeSyncService)(this)).BeginSendYpsopumpData11(patientId, importData, authToken, callback, asyncState);
    }

    private object[] OnEndSendYpsopumpData11(System.IAsyncResult result) {
        ((IMylifeSyncService)(this)).EndSendYpsopumpData11(result);
        return null;
    }

    private void OnSendYpsopumpData11Completed(object state) {
        if ((this.SendYpsopumpData11Completed != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.SendYpsopumpData11Completed(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void SendYpsopumpData11Async(System.Guid patientId, MacUploader.cQuarovoPumpImportData11DTO importData, string authToken) {
        this.SendYpsopumpData11Async(patientId, importData, authToken, null);
    }
    
    public void SendYpsopumpData11Async(System.Guid patientId, MacUploader.cQuarovoPumpImportData11DTO importData, string authToken, object userState) {
        if ((this.onBeginSendYpsopumpData11Delegate == null)) {
            this.onBeginSendYpsopumpData11Delegate = new BeginOperationDelegate(this.OnBeginSendYpsopumpData11);
        }
        if ((this.onEndSendYpsopumpData11Delegate == null)) {
            this.onEndSendYpsopumpData11Delegate = new EndOperationDelegate(this.OnEndSendYpsopumpData11);
        }
        if ((this.onSendYpsopumpData11CompletedDelegate == null)) {
            this.onSendYpsopumpData11CompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendYpsopumpData11Completed);
        }
        base.InvokeAsync(this.onBeginSendYpsopumpData11Delegate, new object[] {
                    patientId,
                    importData,
                    authToken}, this.onEndSendYpsopumpData11Delegate, this.onSendYpsopumpData11CompletedDelegate, userState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IMylifeSyncService.BeginAddDevice(string ptDevice, string ptAuthToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginAddDevice(ptDevice, ptAuthToken, callback, asyncState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    bool IMylifeSyncService.EndAddDevice(System.IAsyncResult result) {
        return base.Channel.EndAddDevice(result);
    }

    private System.IAsyncResult OnBeginAddDevice(object[] inValues, System.AsyncCallback callback, object asyncState) {
        string ptDevice = ((string)(inValues[0]));
        string ptAuthToken = ((string)(inValues[1]));
        return ((IMylifeSyncService)(this)).BeginAddDevice(ptDevice, ptAuthToken, callback, asyncState);
    }

    private object[] OnEndAddDevice(System.IAsyncResult result) {
        bool retVal = ((IMylifeSyncService)(this)).EndAddDevice(result);
        return new object[] {
                retVal};
    }

    private void OnAddDeviceCompleted(object state) {
        if ((this.AddDeviceCompleted != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.AddDeviceCompleted(this, new AddDeviceCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void AddDeviceAsync(string ptDevice, string ptAuthToken) {
        this.AddDeviceAsync(ptDevice, ptAuthToken, null);
    }
    
    public void AddDeviceAsync(string ptDevice, string ptAuthToken, object userState) {
        if ((this.onBeginAddDeviceDelegate == null)) {
            this.onBeginAddDeviceDelegate = new BeginOperationDelegate(this.OnBeginAddDevice);
        }
        if ((this.onEndAddDeviceDelegate == null)) {
            this.onEndAddDeviceDelegate = new EndOperationDelegate(this.OnEndAddDevice);
        }
        if ((this.onAddDeviceCompletedDelegate == null)) {
            this.onAddDeviceCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAddDeviceCompleted);
        }
        base.InvokeAsync(this.onBeginAddDeviceDelegate, new object[] {
                    ptDevice,
                    ptAuthToken}, this.onEndAddDeviceDelegate, this.onAddDeviceCompletedDelegate, userState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IMylifeSyncService.BeginSendUnioData(System.Guid patientId, string importData, string authToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginSendUnioData(patientId, importData, authToken, callback, asyncState);
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    void IMylifeSyncService.EndSendUnioData(System.IAsyncResult result) {
        base.Channel.EndSendUnioData(result);
    }

    private System.IAsyncResult OnBeginSendUnioData(object[] inValues, System.AsyncCallback callback, object asyncState) {
        System.Guid patientId = ((System.Guid)(inValues[0]));
        string importData = ((string)(inValues[1]));
        string authToken = ((string)(inValues[2]));
        return ((IMylifeSyncService)(this)).BeginSendUnioData(patientId, importData, authToken, callback, asyncState);
    }

    private object[] OnEndSendUnioData(System.IAsyncResult result) {
        ((IMylifeSyncService)(this)).EndSendUnioData(result);
        return null;
    }

    private void OnSendUnioDataCompleted(object state) {
        if ((this.SendUnioDataCompleted != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.SendUnioDataCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void SendUnioDataAsync(System.Guid patientId, string importData, string authToken) {
        this.SendUnioDataAsync(patientId, importData, authToken, null);
    }
    
    public void SendUnioDataAsync(System.Guid patientId, string importData, string authToken, object userState) {
        if ((this.onBeginSendUnioDataDelegate == null)) {
            this.onBeginSendUnioDataDelegate = new BeginOperationDelegate(this.OnBeginSendUnioData);
        }
        if ((this.onEndSendUnioDataDelegate == null)) {
            this.onEndSendUnioDataDelegate = new EndOperationDelegate(this.OnEndSendUnioData);
        }
        if ((this.onSendUnioDataCompletedDelegate == null)) {
            this.onSendUnioDataCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendUnioDataCompleted);
        }
        base.InvokeAsync(this.onBeginSendUnioDataDelegate, new object[] {
                    patientId,
                    importData,
                    authToken}, this.onEndSendUnioDataDelegate, this.onSendUnioDataCompletedDelegate, userState);
    }

    private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
        return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
    }

    private object[] OnEndOpen(System.IAsyncResult result) {
        ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
        return null;
    }

    private void OnOpenCompleted(object state) {
        if ((this.OpenCompleted != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void OpenAsync() {
        this.OpenAsync(null);
    }
    
    public void OpenAsync(object userState) {
        if ((this.onBeginOpenDelegate == null)) {
            this.onBeginOpenDelegate = new BeginOperationDelegate(this.OnBeginOpen);
        }
        if ((this.onEndOpenDelegate == null)) {
            this.onEndOpenDelegate = new EndOperationDelegate(this.OnEndOpen);
        }
        if ((this.onOpenCompletedDelegate == null)) {
            this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
        }
        base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
    }

    private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
        return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
    }

    private object[] OnEndClose(System.IAsyncResult result) {
        ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
        return null;
    }

    private void OnCloseCompleted(object state) {
        if ((this.CloseCompleted != null)) {
            InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
            this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void CloseAsync() {
        this.CloseAsync(null);
    }
    
    public void CloseAsync(object userState) {
        if ((this.onBeginCloseDelegate == null)) {
            this.onBeginCloseDelegate = new BeginOperationDelegate(this.OnBeginClose);
        }
        if ((this.onEndCloseDelegate == null)) {
            this.onEndCloseDelegate = new EndOperationDelegate(this.OnEndClose);
        }
        if ((this.onCloseCompletedDelegate == null)) {
            this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
        }
        base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
    }
    
    protected override IMylifeSyncService CreateChannel() {
        return new MylifeSyncServiceClientChannel(this);
    }
    
    private class MylifeSyncServiceClientChannel : ChannelBase<IMylifeSyncService>, IMylifeSyncService {
        
        public MylifeSyncServiceClientChannel(System.ServiceModel.ClientBase<IMylifeSyncService> client) : 
                base(client) {
        }
        
        public System.IAsyncResult BeginStartSynchronization(System.Guid patientId, System.DateTime lastSync, System.DateTime localTime, string authToken, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[4];
            _args[0] = patientId;
            _args[1] = lastSync;
            _args[2] = localTime;
            _args[3] = authToken;
            System.IAsyncResult _result = base.BeginInvoke("StartSynchronization", _args, callback, asyncState);
            return _result;
        }
        
        public string EndStartSynchronization(System.IAsyncResult result) {
            object[] _args = new object[0];
            string _result = ((string)(base.EndInvoke("StartSynchronization", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BeginSyncEvents(System.Guid patientId, string month, byte[] localEvents, string authToken, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[4];
            _args[0] = patientId;
            _args[1] = month;
            _args[2] = localEvents;
            _args[3] = authToken;
            System.IAsyncResult _result = base.BeginInvoke("SyncEvents", _args, callback, asyncState);
            return _result;
        }
        
        public byte[] EndSyncEvents(System.IAsyncResult result) {
            object[] _args = new object[0];
            byte[] _result = ((byte[])(base.EndInvoke("SyncEvents", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BeginSyncPatientList(System.Guid[] patientsToDelete, System.Guid[] patientIds, string authToken, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[3];
            _args[0] = patientsToDelete;
            _args[1] = patientIds;
            _args[2] = authToken;
            System.IAsyncResult _result = base.BeginInvoke("SyncPatientList", _args, callback, asyncState);
            return _result;
        }
        
        public string EndSyncPatientList(System.IAsyncResult result) {
            object[] _args = new object[0];
            string _result = ((string)(base.EndInvoke("SyncPatientList", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BeginGetPatientNames(string ptAuthToken, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = ptAuthToken;
            System.IAsyncResult _result = base.BeginInvoke("GetPatientNames", _args, callback, asyncState);
            return _result;
        }
        
        public string EndGetPatientNames(System.IAsyncResult result) {
            object[] _args = new object[0];
            string _result = ((string)(base.EndInvoke("GetPatientNames", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BeginSyncPumpSettings(System.Guid patientId, byte[] localPumpSettings, string authToken, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[3];
            _args[0] = patientId;
            _args[1] = localPumpSettings;
            _args[2] = authToken;
            System.IAsyncResult _result = base.BeginInvoke("SyncPumpSettings", _args, callback, asyncState);
            return _result;
        }
        
        public byte[] EndSyncPumpSettings(System.IAsyncResult result) {
            object[] _args = new object[0];
            byte[] _result = ((byte[])(base.EndInvoke("SyncPumpSettings", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BeginSendPatient(byte[] patientFile, string authToken, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[2];
            _args[0] = patientFile;
            _args[1] = authToken;
            System.IAsyncResult _result = base.BeginInvoke("SendPatient", _args, callback, asyncState);
            return _result;
        }
        
        public void EndSendPatient(System.IAsyncResult result) {
            object[] _args = new object[0];
            base.EndInvoke("SendPatient", _args, result);
        }
        
        public System.IAsyncResult BeginGetPatient(System.Guid patientId, string authToken, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[2];
            _args[0] = patientId;
            _args[1] = authToken;
            System.IAsyncResult _result = base.BeginInvoke("GetPatient", _args, callback, asyncState);
            return _result;
        }
        
        public byte[] EndGetPatient(System.IAsyncResult result) {
            object[] _args = new object[0];
            byte[] _result = ((byte[])(base.EndInvoke("GetPatient", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BeginCreatePatient(byte[] patientFile, string authToken, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[2];
            _args[0] = patientFile;
            _args[1] = authToken;
            System.IAsyncResult _result = base.BeginInvoke("CreatePatient", _args, callback, asyncState);
            return _result;
        }
        
        public string EndCreatePatient(System.IAsyncResult result) {
            object[] _args = new object[0];
            string _result = ((string)(base.EndInvoke("CreatePatient", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BeginCreatePatientByCredentials(byte[] patientFile, string username, string password, int plattform, string version, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[5];
            _args[0] = patientFile;
            _args[1] = username;
            _args[2] = password;
            _args[3] = plattform;
            _args[4] = version;
            System.IAsyncResult _result = base.BeginInvoke("CreatePatientByCredentials", _args, callback, asyncState);
            return _result;
        }
        
        public string EndCreatePatientByCredentials(System.IAsyncResult result) {
            object[] _args = new object[0];
            string _result = ((string)(base.EndInvoke("CreatePatientByCredentials", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BeginGetLastYpsopumpSetting15(System.Guid patientId, string serialNumber, string authToken, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[3];
            _args[0] = patientId;
            _args[1] = serialNumber;
            _args[2] = authToken;
            System.IAsyncResult _result = base.BeginInvoke("GetLastYpsopumpSetting15", _args, callback, asyncState);
            return _result;
        }
        
        public string EndGetLastYpsopumpSetting15(System.IAsyncResult result) {
            object[] _args = new object[0];
            string _result = ((string)(base.EndInvoke("GetLastYpsopumpSetting15", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BeginGetLastYpsopumpSetting11(System.Guid patientId, string serialNumber, string authToken, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[3];
            _args[0] = patientId;
            _args[1] = serialNumber;
            _args[2] = authToken;
            System.IAsyncResult _result = base.BeginInvoke("GetLastYpsopumpSetting11", _args, callback, asyncState);
            return _result;
        }
        
        public string EndGetLastYpsopumpSetting11(System.IAsyncResult result) {
            object[] _args = new object[0];
            string _result = ((string)(base.EndInvoke("GetLastYpsopumpSetting11", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BeginSendYpsopumpData15(System.Guid patientId, Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData15DTO importData, string authToken, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[3];
            _args[0] = patientId;
            _args[1] = importData;
            _args[2] = authToken;
            System.IAsyncResult _result = base.BeginInvoke("SendYpsopumpData15", _args, callback, asyncState);
            return _result;
        }
        
        public void EndSendYpsopumpData15(System.IAsyncResult result) {
            object[] _args = new object[0];
            base.EndInvoke("SendYpsopumpData15", _args, result);
        }
        
        public System.IAsyncResult BeginSendYPImportData15WithService(System.Guid poPatientId, Valrolin.mylife.Data.EntitiesWS.cYPImportData15WithServiceDTO poImportData, string ptAuthToken, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[3];
            _args[0] = poPatientId;
            _args[1] = poImportData;
            _args[2] = ptAuthToken;
            System.IAsyncResult _result = base.BeginInvoke("SendYPImportData15WithService", _args, callback, asyncState);
            return _result;
        }
        
        public void EndSendYPImportData15WithService(System.IAsyncResult result) {
            object[] _args = new object[0];
            base.EndInvoke("SendYPImportData15WithService", _args, result);
        }
        
        public System.IAsyncResult BeginSendYpsopumpData11(System.Guid patientId, Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData11DTO importData, string authToken, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[3];
            _args[0] = patientId;
            _args[1] = importData;
            _args[2] = authToken;
            System.IAsyncResult _result = base.BeginInvoke("SendYpsopumpData11", _args, callback, asyncState);
            return _result;
        }
        
        public void EndSendYpsopumpData11(System.IAsyncResult result) {
            object[] _args = new object[0];
            base.EndInvoke("SendYpsopumpData11", _args, result);
        }
        
        public System.IAsyncResult BeginAddDevice(string ptDevice, string ptAuthToken, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[2];
            _args[0] = ptDevice;
            _args[1] = ptAuthToken;
            System.IAsyncResult _result = base.BeginInvoke("AddDevice", _args, callback, asyncState);
            return _result;
        }
        
        public bool EndAddDevice(System.IAsyncResult result) {
            object[] _args = new object[0];
            bool _result = ((bool)(base.EndInvoke("AddDevice", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BeginSendUnioData(System.Guid patientId, string importData, string authToken, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[3];
            _args[0] = patientId;
            _args[1] = importData;
            _args[2] = authToken;
            System.IAsyncResult _result = base.BeginInvoke("SendUnioData", _args, callback, asyncState);
            return _result;
        }
        
        public void EndSendUnioData(System.IAsyncResult result) {
            object[] _args = new object[0];
            base.EndInvoke("SendUnioData", _args, result);
        }
    }
}
