using System;
using System.Threading.Tasks;
using Valrolin.mylife.Apps.Services.RestCloud.DTO;
using Valrolin.mylife.Apps.Services.RestCloud.Utils;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Desktop.Exceptions;

namespace Valrolin.mylife.Data.Desktop.DataSource
{
    #region class cRestOnlineDataSource

    /// <summary>
    /// Fetches CGM readings from the REST cloud: signs in as the API user, sends the encrypted
    /// request and puts the decrypted readings into the CGM cache.
    /// </summary>
    public class cRestOnlineDataSource : ICGMRestCloudDataSource
    {
        #region private

        /// <summary>
        /// The API user and the 256-bit secret shared with the REST cloud (placeholders; the real
        /// values are not in the source).
        /// </summary>
        private static readonly Guid API_USER_ID = new Guid("00000000-0000-0000-0000-000000000001");
        private const string API_KEY = "PLACEHOLDER_API_KEY";
        private const string SECRET_KEY = "PLACEHOLDER_CGM_SECRET_KEY_32B!!";
        private const string BEARER = "Bearer ";

        private iCGMCloudRestService moCGMCloudRestService;
        private iCryptoRijndaelService moCryptoService;
        private ICgmDataCache moCgmDataCache;
        private string mtInstallationCountry;
        private cDateTimeService moDateTimeService;

        #endregion

        public cRestOnlineDataSource(iCGMCloudRestService poCGMCloudRestService, iCryptoRijndaelService poCryptoService, ICgmDataCache poCgmDataCache, string ptInstallationCountry, cDateTimeService poDateTimeService)
        {
            moCGMCloudRestService = poCGMCloudRestService;
            moCryptoService = poCryptoService;
            moCgmDataCache = poCgmDataCache;
            mtInstallationCountry = ptInstallationCountry;
            moDateTimeService = poDateTimeService;
        }

        public void SetUrl(string ptUrl)
        {
            moCGMCloudRestService.SetUrl(ptUrl);
        }

        /// <summary>
        /// The old cloud's token goes inside the encrypted request; the REST call itself carries
        /// the API user's bearer token.
        /// </summary>
        public async Task GetCGMReadings(Guid poOnlinePatientId, string ptOldCloudToken, DateTime poDateFrom, DateTime poDateTo)
        {
            var loAuth = await moCGMCloudRestService.PostAuth(new cAPIUserDto { ID = API_USER_ID, APIKey = API_KEY }).ConfigureAwait(false);
            if (loAuth == null || !loAuth.Succeeded)
            {
                throw new cCloudAuthenticationException();
            }

            var loRequest = new cDecryptedCGMReadingDto { FromDate = poDateFrom, ToDate = poDateTo, PatientId = poOnlinePatientId.ToString(), PatientToken = ptOldCloudToken };
            var loEncrypted = new cEncryptedDto { EncryptedRequestBody = cCryptoUtils.EncryptDto(loRequest, SECRET_KEY, moCryptoService) };

            var loResponse = await moCGMCloudRestService.GetCGMReadings(BEARER + loAuth.Data.Token, loEncrypted).ConfigureAwait(false);
            if (!loResponse.Succeeded)
            {
                throw new InvalidOperationException("CGM readings not delivered: " + loResponse.Message);
            }

            moCgmDataCache.UpdateCache(cCryptoUtils.DecryptCGMResponse(loResponse, SECRET_KEY, moCryptoService), poDateFrom, poDateTo, poOnlinePatientId, moDateTimeService);
        }
    }

    #endregion
}
