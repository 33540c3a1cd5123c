using System;

namespace Valrolin.mylife.Client.CommonUI.UIServices
{
    /// <summary>
    /// Reports internet connectivity, starts monitoring it, and raises a change event typed by
    /// cUINetworkFacade's delegate.
    /// </summary>
    public interface iUINetworkFacade
    {
        event cUINetworkFacade.OnConnectivityChangedDelegate OnConnectivityChanged;

        Boolean IsConnectedToInternet { get; }
        void StartMonitoringInternetConnection();
    }
}
