/*
 * Wraps an injected iNextgenCloudRestService and passes auth and CGM-reading requests straight
 * through to it. The constructor points the service at the proxy's REST cloud URL, and SetUrl can
 * repoint it later.
 */
using System.Threading.Tasks;
using Valrolin.mylife.Apps.Services.RestCloud.DTO;
using Valrolin.mylife.Apps.Services.RestCloud.Service;

namespace Valrolin.mylife.Data.Desktop.DataSource
{
	public class cCGMCloudRestService : iCGMCloudRestService
	{
		private readonly iNextgenCloudRestService moService;

		public cCGMCloudRestService(iNextgenCloudRestService poNextgenCloudRestService, cWebserviceProxy poWebserviceProxy)
		{
			moService = poNextgenCloudRestService;

			// An already-initialized service keeps its current URL, so building a second wrapper
			// does not reset the address.
			if (!moService.IsInitialized)
			{
				moService.SwitchUrl(poWebserviceProxy.GetRestCloudServiceUrl());
			}
		}

		public void SetUrl(string ptUrl)
		{
			moService.SwitchUrl(ptUrl);
		}

		public Task<cResponseWrapper<cAuthToReturnDto>> PostAuth(cAPIUserDto poAPIUserDto)
		{
			return moService.PostAuth(poAPIUserDto);
		}

		public Task<cResponseWrapper<object>> GetCGMReadings(string ptBearerToken, cEncryptedDto poEncryptedDto)
		{
			return moService.GetCGMReadings(ptBearerToken, poEncryptedDto);
		}
	}
}
