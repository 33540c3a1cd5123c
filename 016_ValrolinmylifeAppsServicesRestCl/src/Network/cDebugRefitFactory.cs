/*
 * Builds a Refit client whose HttpClient sends through cHttpLoggingHandler, so each request and
 * response is written to the given logging interface. JSON bodies use camelCase property names
 * through Newtonsoft.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Refit;

namespace Valrolin.mylife.Apps.Services.RestCloud.Network
{
    public class cDebugRefitFactory : iRefitFactory
    {
        private readonly iRestCloudLoggingInterface moRestCloudLoggingInterface;

        public cDebugRefitFactory(iRestCloudLoggingInterface poRestCloudLoggingInterface)
        {
            moRestCloudLoggingInterface = poRestCloudLoggingInterface;
        }

        public T BuildService<T>(string url)
        {
            var jsonSerializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };

            // Each call creates a new HttpClient and handler. The url becomes the base address and
            // must be an absolute URI, or the Uri constructor throws.
            var httpClient = new HttpClient(new cHttpLoggingHandler(moRestCloudLoggingInterface))
            {
                BaseAddress = new Uri(url)
            };

            var refitSettings = new RefitSettings
            {
                ContentSerializer = new NewtonsoftJsonContentSerializer(jsonSerializerSettings)
            };

            return RestService.For<T>(httpClient, refitSettings);
        }
    }
}
