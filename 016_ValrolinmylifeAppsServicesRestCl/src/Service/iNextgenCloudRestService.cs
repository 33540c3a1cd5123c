/*
 * Service-level face of the cloud API. It offers the same three calls as the Refit contract, plus
 * switching the target base URL and reporting whether the service is initialized.
 */
using System.Threading.Tasks;

using Valrolin.mylife.Apps.Services.RestCloud.DTO;


namespace Valrolin.mylife.Apps.Services.RestCloud.Service
{
    public interface iNextgenCloudRestService
    {
        Task<cResponseWrapper<cSyncEncryptedDto>> PostSynchronize(string ptBearerToken, cSyncEncryptedDto poSyncEncryptedDto);
        Task<cResponseWrapper<object>> GetCGMReadings(string ptBearerToken, cEncryptedDto poEncryptedDto);
        Task<cResponseWrapper<cAuthToReturnDto>> PostAuth(cAPIUserDto poAPIUserDto);
        void SwitchUrl(string ptRestServiceUrl);
        bool IsInitialized { get; }
    }
}
