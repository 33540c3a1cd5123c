/*
 * Forwards sync, CGM-reading and auth calls to a Refit client of iNextgenCloudApi built by the
 * injected factory. SwitchUrl must be called with a non-empty URL before any call, because until
 * then the client field is null. Each successful switch replaces the client and sets
 * IsInitialized.
 */
using System.Threading.Tasks;
using Valrolin.mylife.Apps.Services.RestCloud.API;
using Valrolin.mylife.Apps.Services.RestCloud.DTO;
using Valrolin.mylife.Apps.Services.RestCloud.Network;

namespace Valrolin.mylife.Apps.Services.RestCloud.Service
{
    public class cNextgenCloudRestService : iNextgenCloudRestService
    {
        private iNextgenCloudApi moNextgenCloudApi;
        private iRefitFactory moRefitFactory;

        public bool IsInitialized => mbIsInitialized;

        private bool mbIsInitialized;

        public cNextgenCloudRestService(iRefitFactory poRefitFactory)
        {
            this.moRefitFactory = poRefitFactory;
            this.mbIsInitialized = false;
        }

        public void SwitchUrl(string ptRestServiceUrl)
        {
            // A null or empty URL is ignored, which keeps any previous client and the current
            // IsInitialized value.
            if (!string.IsNullOrEmpty(ptRestServiceUrl))
            {
                moNextgenCloudApi = moRefitFactory.BuildService<iNextgenCloudApi>(ptRestServiceUrl);
                mbIsInitialized = true;
            }
        }

        public Task<cResponseWrapper<cSyncEncryptedDto>> PostSynchronize(string ptBearerToken, cSyncEncryptedDto poSyncEncryptedDto)
        {
            return moNextgenCloudApi.PostSynchronize(ptBearerToken, poSyncEncryptedDto);
        }

        public Task<cResponseWrapper<object>> GetCGMReadings(string ptBearerToken, cEncryptedDto poEncryptedDto)
        {
            return moNextgenCloudApi.GetCGMReadings(ptBearerToken, poEncryptedDto);
        }

        /// <summary>
        /// Unlike the other two calls, this one takes no bearer token; its reply wraps a
        /// cAuthToReturnDto holding a token.
        /// </summary>
        public Task<cResponseWrapper<cAuthToReturnDto>> PostAuth(cAPIUserDto poAPIUserDto)
        {
            return moNextgenCloudApi.PostAuth(poAPIUserDto);
        }
    }
}
