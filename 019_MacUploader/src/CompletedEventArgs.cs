#pragma warning disable 1591

// Completion arguments of the event-based service clients: Result holds the operation's return
// value and throws the call's error, if any.

public class StartSynchronizationCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    /// <summary>
    /// Results array as built by the end delegate; only index 0 is ever read, so the operation's
    /// return value must be first.
    /// </summary>
    private object[] results;
    public StartSynchronizationCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    /// <summary>
    /// Example: with results[0] set to "abc" and no error, Result yields "abc". If Error is set,
    /// reading Result throws before the cast runs, and a null element gives a null string.
    /// </summary>
    public string Result { get { base.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
}

/// <summary>
/// Completion of SyncEvents; unlike StartSynchronization, its result is raw bytes.
/// </summary>
public class SyncEventsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public SyncEventsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    /// <summary>
    /// A null first element casts to a null array, not an empty one.
    /// </summary>
    public byte[] Result { get { base.RaiseExceptionIfNecessary(); return ((byte[])(this.results[0])); } }
}

/// <summary>
/// Completion of SyncPatientList with a string result.
/// </summary>
public class SyncPatientListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public SyncPatientListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    public string Result { get { base.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
}

/// <summary>
/// Completion of GetPatientNames with a string result.
/// </summary>
public class GetPatientNamesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public GetPatientNamesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    public string Result { get { base.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
}

/// <summary>
/// Completion of SyncPumpSettings; the result is a byte array read from slot 0.
/// </summary>
public class SyncPumpSettingsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public SyncPumpSettingsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    public byte[] Result { get { base.RaiseExceptionIfNecessary(); return ((byte[])(this.results[0])); } }
}

/// <summary>
/// Completion of GetPatient; the patient arrives as bytes, not text.
/// </summary>
public class GetPatientCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public GetPatientCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    public byte[] Result { get { base.RaiseExceptionIfNecessary(); return ((byte[])(this.results[0])); } }
}

/// <summary>
/// Completion of CreatePatient with a string result.
/// </summary>
public class CreatePatientCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public CreatePatientCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    public string Result { get { base.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
}

/// <summary>
/// Completion of CreatePatientByCredentials, shaped like CreatePatient.
/// </summary>
public class CreatePatientByCredentialsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public CreatePatientByCredentialsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    public string Result { get { base.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
}

/// <summary>
/// The two pump setting classes differ only in the operation name; both return a string.
/// </summary>
public class GetLastYpsopumpSetting15CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public GetLastYpsopumpSetting15CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    public string Result { get { base.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
}

public class GetLastYpsopumpSetting11CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public GetLastYpsopumpSetting11CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    public string Result { get { base.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
}

/// <summary>
/// First of the classes with a bool result.
/// </summary>
public class AddDeviceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public AddDeviceCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    /// <summary>
    /// An unboxing cast: a null first element throws a NullReferenceException instead of giving
    /// false, unlike the string and byte[] results.
    /// </summary>
    public bool Result { get { base.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
}

/// <summary>
/// Completion of GetValrolinDistributorList; pairs with EndGetValrolinDistributorList in the cloud
/// contract.
/// </summary>
public class GetValrolinDistributorListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public GetValrolinDistributorListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    public string Result { get { base.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
}

/// <summary>
/// Completion of CheckForUpdate; the string comes from EndCheckForUpdate.
/// </summary>
public class CheckForUpdateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public CheckForUpdateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    public string Result { get { base.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
}

public class InviteUserCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public InviteUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    /// <summary>
    /// Same unboxing rule as AddDevice applies to this bool.
    /// </summary>
    public bool Result { get { base.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
}

/// <summary>
/// Completion of IsVersionBlocked; its bool goes through the same cast.
/// </summary>
public class IsVersionBlockedCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public IsVersionBlockedCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    public bool Result { get { base.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
}

/// <summary>
/// Completion of GetCountrySelectorUrl with a string result.
/// </summary>
public class GetCountrySelectorUrlCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public GetCountrySelectorUrlCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    public string Result { get { base.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
}

/// <summary>
/// Raised by MylifeAuthServiceClient; results[0] holds EndLogin's string.
/// </summary>
public class LoginCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public LoginCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    public string Result { get { base.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
}

/// <summary>
/// Raised by UserLocationServiceClient.UserExistsAsync.
/// </summary>
public class UserExistsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public UserExistsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    public bool Result { get { base.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
}

/// <summary>
/// Raised by UserLocationServiceClient.GetUserServerAsync; the server comes back as a string.
/// </summary>
public class GetUserServerCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;
    public GetUserServerCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    public string Result { get { base.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
}

#pragma warning restore 1591
