/*
 * Supplies login data for online requests. The username and password come from the user
 * preferences object, which is fetched once at construction and read again on each access. The
 * platform and app version are asked for on every read.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Data.DataSource;

namespace Valrolin.mylife.Client.Services
{
   internal class cAuthData : iAuthData
   {
      private readonly cUserPreferences moPreferences;
      private readonly iApplicationService moApplicationService;

      public cAuthData(IExecutionContext poExecutionContext, iApplicationService poApplicationService)
      {
         moPreferences = poExecutionContext.GetUserPreferences();
         moApplicationService = poApplicationService;
      }

      public string User
      {
         get { return moPreferences.OnlineAccountUsername; }
      }

      public string Password
      {
         get { return moPreferences.OnlineAccountPassword; }
      }

      public ePlatform Platform
      {
         get { return moApplicationService.GetPlatform(); }
      }
      /// <summary>
      /// This is a static lookup on cOnlineService, so it does not depend on any instance state.
      /// </summary>
      public string AppVersion
      {
         get { return cOnlineService.GetAppVersionLong(); }
      }
   }
}
