/*
 * Each Async method wraps the channel's Begin/End pair with ClientBase.InvokeAsync and passes the
 * login as the single argument. Its completion raises the matching Completed event with the End
 * result in slot 0. Unlike the auth client, the delegates are new lambdas on every call rather
 * than cached fields. The user state is null, so UserState cannot tell overlapping calls apart.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

/// <summary>
/// Event-based client of the mobile user-location service: UserExistsAsync and GetUserServerAsync
/// raise their Completed events.
/// </summary>
public class UserLocationServiceClient : ClientBase<IUserLocationService>
{
    public UserLocationServiceClient(Binding poBinding, EndpointAddress poRemoteAddress) : base(poBinding, poRemoteAddress)
    {
    }

    public event EventHandler<UserExistsCompletedEventArgs> UserExistsCompleted;

    public event EventHandler<GetUserServerCompletedEventArgs> GetUserServerCompleted;

    public void UserExistsAsync(string ptLogin)
    {
        // The login is unpacked from paValues[0], the only slot in the array passed next.
        InvokeAsync((paValues, poCallback, poState) => Channel.BeginUserExists((string)paValues[0], poCallback, poState),
            new object[] { ptLogin },
            poResult => new object[] { Channel.EndUserExists(poResult) },
            poState =>
            {
                var loArgs = (InvokeAsyncCompletedEventArgs)poState;
                // With no handler attached, the result and any error are dropped.
                UserExistsCompleted?.Invoke(this, new UserExistsCompletedEventArgs(loArgs.Results, loArgs.Error, loArgs.Cancelled, loArgs.UserState));
            }, null);
    }

    public void GetUserServerAsync(string ptLogin)
    {
        // Same shape as UserExistsAsync, but uses the GetUserServer pair.
        InvokeAsync((paValues, poCallback, poState) => Channel.BeginGetUserServer((string)paValues[0], poCallback, poState),
            new object[] { ptLogin },
            poResult => new object[] { Channel.EndGetUserServer(poResult) },
            poState =>
            {
                var loArgs = (InvokeAsyncCompletedEventArgs)poState;
                // Result on these arguments rethrows any error from EndGetUserServer.
                GetUserServerCompleted?.Invoke(this, new GetUserServerCompletedEventArgs(loArgs.Results, loArgs.Error, loArgs.Cancelled, loArgs.UserState));
            }, null);
    }
}
