/*
 * Declares the Refit client contract for the cloud endpoints. Every call is a JSON POST, and the
 * Authorization header receives the token string exactly as passed, so callers must supply any
 * scheme prefix themselves.
 */
using System.Threading.Tasks;
using Refit;

using Valrolin.mylife.Apps.Services.RestCloud.DTO;


namespace Valrolin.mylife.Apps.Services.RestCloud.API
{
    internal interface iNextgenCloudApi
    {
        [Post("/api/v1/Synchronize")]
        [Headers("Content-Type: application/json")]
        Task<cResponseWrapper<cSyncEncryptedDto>> PostSynchronize([Header("Authorization")] string ptBearerToken, [Body] cSyncEncryptedDto poSyncEncryptedDto);

        /// <summary>
        /// Sent as a POST despite its name, and its result data comes back untyped.
        /// </summary>
        [Post("/api/v1/CGMReading")]
        [Headers("Content-Type: application/json")]
        Task<cResponseWrapper<object>> GetCGMReadings([Header("Authorization")] string ptBearerToken, [Body] cEncryptedDto poEncryptedDto);

        [Post("/api/v1/Auth")]
        [Headers("Content-Type: application/json")]
        Task<cResponseWrapper<cAuthToReturnDto>> PostAuth([Body] cAPIUserDto poAPIUserDto);
    }
}
