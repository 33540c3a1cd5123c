/*
 * Registers the desktop data layer with Autofac: the toggle switch service and the data source
 * factory as single shared instances, and the REST, crypto and logging services against their
 * interfaces.
 */
using Autofac;
using Valrolin.mylife.Apps.Services.RestCloud.Network;
using Valrolin.mylife.Apps.Services.RestCloud.Service;
using Valrolin.mylife.Apps.Services.RestCloud.Utils;
using Valrolin.mylife.Core.ToggleSwitch;
using Valrolin.mylife.Data.Desktop.DataSource;
using Valrolin.mylife.Data.Desktop.Utils;
using ModuleBase = Autofac.Module;

namespace Valrolin.mylife.Data.Desktop {
  public class cDesktopDataModule : ModuleBase {
    protected override void Load(ContainerBuilder poContainerBuilder) {
      poContainerBuilder.RegisterInstance(cToggleSwitchService.Instance).AsSelf().SingleInstance();
      // Single instance, so the factory's cached data sources are shared across the whole
      // container.
      poContainerBuilder.RegisterType<cDesktopDataSourceFactory>().AsSelf().SingleInstance();
      // Registrations without a lifetime use Autofac's default, which is a new instance for each
      // resolve.
      poContainerBuilder.RegisterType<cRefitFactory>().As<iRefitFactory>();
      poContainerBuilder.RegisterType<cRestCloudLogger>().As<iRestCloudLoggingInterface>();
      poContainerBuilder.RegisterType<cCryptoRijndaelService>().As<iCryptoRijndaelService>();
      poContainerBuilder.RegisterType<cNextgenCloudRestService>().As<iNextgenCloudRestService>();
      poContainerBuilder.RegisterType<cCGMCloudRestService>().As<iCGMCloudRestService>();
    }
  }
}
