/*
 * Contract for a REST client: a settable URL, an auth post returning a wrapped token DTO, and a
 * bearer-token readings call.
 */
using System.Threading.Tasks;
using Valrolin.mylife.Apps.Services.RestCloud.DTO;

namespace Valrolin.mylife.Data.Desktop.DataSource
{
    public interface iCGMCloudRestService
    {
        void SetUrl(string ptUrl);
        Task<cResponseWrapper<object>> GetCGMReadings(string ptBearerToken, cEncryptedDto poEncryptedDto);
        Task<cResponseWrapper<cAuthToReturnDto>> PostAuth(cAPIUserDto poAPIUserDto);
    }
}
