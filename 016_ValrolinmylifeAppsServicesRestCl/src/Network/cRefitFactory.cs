/*
 * Creates a Refit client for the given URL with Newtonsoft JSON and camelCase property names.
 * Refit builds its own HttpClient here, so no request logging takes place.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Refit;

namespace Valrolin.mylife.Apps.Services.RestCloud.Network
{
    public class cRefitFactory : iRefitFactory
    {
        public T BuildService<T>(string poUrl)
        {
           var  jsonSerializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };

            return RestService.For<T>(poUrl, new RefitSettings
            {
                ContentSerializer = new NewtonsoftJsonContentSerializer(jsonSerializerSettings)
            }); ;
        }
    }
}
