using System.ServiceModel;

namespace Valrolin.mylife.WebService.Data.Helper
{
    public static class  cProxyHelper
    {
        public const string USER_AGENT_HEADER_KEY = "UserAgent";
        public const string USER_AGENT_UNKNOWN = "UNKNOWN";

        /// <summary>
        /// extrahiert den wert eines soap header parameters vom aufrufenden client - kann aber auch von anderen werden gesetzt
        /// </summary>
        public static string ExtractSoapHeaderByName(string ptHeaderName)
        {
            // Needs an active WCF operation; OperationContext.Current is null outside a service
            // call.
            var loHeaders = OperationContext.Current.IncomingMessageHeaders;
            // The header is matched by name with an empty namespace; an absent header yields null.
            if (loHeaders.FindHeader(ptHeaderName, string.Empty) >= 0)
            {
                return loHeaders.GetHeader<string>(ptHeaderName, string.Empty);
            }

            return null;
        }
    }
}
