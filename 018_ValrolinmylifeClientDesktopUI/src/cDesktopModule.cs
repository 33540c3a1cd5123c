/*
 * Registers the desktop client's concrete service types with the Autofac container, setting for
 * each how it can be resolved and how long it lives. Most are single instances shared for the
 * container's lifetime, while cDesktopApplicationService and cUINetworkFacade get a new object on
 * each resolve.
 */
using Autofac;
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.Controls;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.UIServices.DeviceImportService;
using Valrolin.mylife.Client.DesktopUI.Code;
using Valrolin.mylife.Client.DesktopUI.DeviceImport;

namespace Valrolin.mylife.Client.DesktopUI
{
    public class cDesktopModule : Module
    {
        protected override void Load(ContainerBuilder poContainerBuilder)
        {
            // AsImplementedInterfaces exposes a type only through its interfaces, so resolving the
            // class itself fails; AsSelf does the reverse.
            poContainerBuilder.RegisterType<cDesktopDeviceImportApi>().AsImplementedInterfaces().SingleInstance();
            // Resolved by concrete type, as cBootStrapper.ApplicationStartupAndCleanup does.
            poContainerBuilder.RegisterType<cApplicationStartupAndCleanup>().AsSelf().SingleInstance();
            poContainerBuilder.RegisterType<cTempFileDeletionService>().AsSelf().SingleInstance();
            // Without SingleInstance, each resolution builds a new object.
            poContainerBuilder.RegisterType<cDesktopApplicationService>().AsImplementedInterfaces();
            poContainerBuilder.RegisterType<cDesktopExecutionContextService>().AsImplementedInterfaces().SingleInstance();
            poContainerBuilder.RegisterType<cDesktopApplicationSettings>().AsImplementedInterfaces().SingleInstance();
            // With no As call, Autofac registers the type as itself.
            poContainerBuilder.RegisterType<cDesktopDalExceptionHandler>().SingleInstance();
            poContainerBuilder.RegisterType<cDesktopUserLoginService>().AsSelf().SingleInstance();
            poContainerBuilder.RegisterType<cDesktopDataSources>().AsImplementedInterfaces().SingleInstance();
            poContainerBuilder.RegisterType<cOnlineServiceWrapper>().AsSelf().SingleInstance();
            poContainerBuilder.RegisterType<cUIPatientService>().AsImplementedInterfaces().SingleInstance();
            poContainerBuilder.RegisterType<cUISynchService>().AsImplementedInterfaces().SingleInstance();
            poContainerBuilder.RegisterType<cUIFilterSelectorService>().AsImplementedInterfaces().SingleInstance();
            poContainerBuilder.RegisterType<cMax3FilterAvailableFiterService>().SingleInstance();
            poContainerBuilder.RegisterType<cUIDateSelectionService>().AsImplementedInterfaces().SingleInstance();
            poContainerBuilder.RegisterType<cUIDeviceImportService>().AsImplementedInterfaces().SingleInstance();
            // Also created anew on each resolve, like cDesktopApplicationService.
            poContainerBuilder.RegisterType<cUINetworkFacade>().AsImplementedInterfaces();
        }
    }
}
