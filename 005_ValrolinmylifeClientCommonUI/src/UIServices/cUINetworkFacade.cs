/*
 * Reports Internet connectivity through the Windows Network List Manager COM object.
 * StartMonitoringInternetConnection registers this object as the event sink on the manager's
 * connection point, then raises OnConnectivityChanged with the current state. Each later
 * ConnectivityChanged callback raises the event again. Dispose unregisters the sink with the
 * cookie kept from registration, and does nothing if monitoring never started.
 */
namespace Valrolin.mylife.Client.CommonUI.UIServices
{
    using Valrolin.mylife.Core.Logging;
    using NETWORKLIST;
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    public class cUINetworkFacade : iUINetworkFacade, INetworkListManagerEvents, IDisposable
    {
        public delegate void OnConnectivityChangedDelegate(bool connected);

        public event OnConnectivityChangedDelegate OnConnectivityChanged;

        /// <summary>
        /// Cookie returned by Advise; Unadvise needs the same value to remove this sink.
        /// </summary>
        private int miCookie;
        private IConnectionPoint moConnectionPoint;
        private readonly INetworkListManager moNetworkListManager;

        public cUINetworkFacade()
        {
            moNetworkListManager = new NetworkListManager();
        }

        public bool IsConnectedToInternet
        {
            get { return moNetworkListManager.IsConnectedToInternet; }
        }

        public void StartMonitoringInternetConnection()
        {
            try
            {
                IConnectionPointContainer loConnectionPointContainerInstance = (IConnectionPointContainer)moNetworkListManager;
                // The GUID of the events interface selects which connection point the manager
                // hands back.
                Guid loNetworkListManagerEventsGuid = typeof(INetworkListManagerEvents).GUID;
                loConnectionPointContainerInstance.FindConnectionPoint(ref loNetworkListManagerEventsGuid, out moConnectionPoint);
                moConnectionPoint.Advise(this, out miCookie);
                // Reports the current state once right away, so subscribers attached before this
                // call do not wait for the first change.
                OnConnectivityChanged(IsConnectedToInternet);
            }
            catch (Exception e)
            {
                // Failures while registering or raising the event are logged, not rethrown.
                aLogger.LogException(this, e);
            }
        }

        /// <summary>
        /// The passed connectivity flags are not used. The property is queried again, so handlers
        /// only ever receive a bool.
        /// </summary>
        public void ConnectivityChanged(NLM_CONNECTIVITY newConnectivity)
        {
            OnConnectivityChanged(IsConnectedToInternet);
        }

        public void Dispose()
        {
            // The connection point is null when monitoring was not started.
            if (moConnectionPoint != null)
            {
                moConnectionPoint.Unadvise(miCookie);
            }
        }
    }
}
