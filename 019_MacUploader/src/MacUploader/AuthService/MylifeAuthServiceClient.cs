/*
 * Wraps the channel's BeginLogin/EndLogin pair with ClientBase.InvokeAsync. The three delegates
 * are created on the first call, cached in fields and reused by later calls. InvokeAsync posts the
 * completion callback through the synchronization context captured at the call, and LoginCompleted
 * is raised there.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using MacUploader.AuthService;

namespace MacUploader
{
    /// <summary>
    /// Event-based client of the mobile auth service: LoginAsync raises LoginCompleted.
    /// </summary>
    public class MylifeAuthServiceClient : ClientBase<IMylifeAuthService>
    {
        private BeginOperationDelegate moOnBeginLogin;
        private EndOperationDelegate moOnEndLogin;
        private System.Threading.SendOrPostCallback moOnLoginCompleted;

        public MylifeAuthServiceClient(Binding poBinding, EndpointAddress poRemoteAddress) : base(poBinding, poRemoteAddress)
        {
        }

        public event EventHandler<LoginCompletedEventArgs> LoginCompleted;

        public void LoginAsync(int piAppPlatform, string ptAppVersion, string ptUser, string ptPassword)
        {
            // The casts read paValues in the order of the array built at the InvokeAsync call:
            // platform, version, user, password.
            moOnBeginLogin = moOnBeginLogin ?? ((paValues, poCallback, poState) =>
                Channel.BeginLogin((int)paValues[0], (string)paValues[1], (string)paValues[2], (string)paValues[3], poCallback, poState));
            moOnEndLogin = moOnEndLogin ?? (poResult => new object[] { Channel.EndLogin(poResult) });
            moOnLoginCompleted = moOnLoginCompleted ?? (poState =>
            {
                var loArgs = (InvokeAsyncCompletedEventArgs)poState;
                // Results is the object[] from moOnEndLogin, so Result later reads EndLogin's
                // string from index 0. With no handler attached, the outcome and any error are
                // dropped.
                LoginCompleted?.Invoke(this, new LoginCompletedEventArgs(loArgs.Results, loArgs.Error, loArgs.Cancelled, loArgs.UserState));
            });
            InvokeAsync(moOnBeginLogin, new object[] { piAppPlatform, ptAppVersion, ptUser, ptPassword }, moOnEndLogin, moOnLoginCompleted, null);
        }
    }
}
