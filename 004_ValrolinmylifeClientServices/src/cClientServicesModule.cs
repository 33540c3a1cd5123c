/*
 * Registers the client service types with an Autofac container, so consumers receive them by
 * constructor injection. Factories and report types are exposed under their own class. Services
 * such as cOnlineService, cPatientService and cEventService are exposed only through the
 * interfaces they implement. A few types are single instances shared by every resolve, and
 * NodaTime's system clock is supplied as IClock so time-dependent code can take it from the
 * container.
 */
using Autofac;


using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Client.Services.Formatting;



namespace Valrolin.mylife.Client.Services
{
    public class cClientServicesModule : Module
    {
        protected override void Load(ContainerBuilder poContainerBuilder)
        {

            // One shared cManufacturerEventTypes serves the whole container. The factories below
            // set no lifetime, so Autofac builds a new one on each resolve.
            poContainerBuilder.RegisterType<cManufacturerEventTypes>().AsSelf().SingleInstance();
            poContainerBuilder.RegisterType<cFilterSettingsFactory>().AsSelf();
            poContainerBuilder.RegisterType<cEventTypeFactory>().AsSelf();
            poContainerBuilder.RegisterType<cPatientProfileFactory>().AsSelf();
            poContainerBuilder.RegisterType<cPatientFactory>().AsSelf();
            poContainerBuilder.RegisterType<cDeviceUploadFactory>().AsSelf();
            poContainerBuilder.RegisterType<cEventFactory>().AsSelf();
            poContainerBuilder.RegisterType<cPatientTherapyFactory>().AsSelf();
            poContainerBuilder.RegisterType<cUserPreferencesFactory>().AsSelf();
            poContainerBuilder.RegisterType<cGlobalPreferencesFactory>().AsSelf();
            poContainerBuilder.RegisterType<cDeviceFactory>().AsSelf();
            poContainerBuilder.RegisterType<cDeviceTypeFactory>().AsSelf();
            poContainerBuilder.RegisterType<cBoluscalcSettingsFactory>().AsSelf(); 

            // AsImplementedInterfaces exposes these only through their interfaces, so asking the
            // container for the concrete class will fail to resolve.
            poContainerBuilder.RegisterType<cOnlineService>().AsImplementedInterfaces();
            poContainerBuilder.RegisterType<cAuthData>().AsImplementedInterfaces();

            poContainerBuilder.RegisterType<cPatientService>().AsImplementedInterfaces();
            poContainerBuilder.RegisterType<cDeviceService>().AsImplementedInterfaces();

            poContainerBuilder.RegisterType<cDalPatientSelector>().AsSelf().SingleInstance();


            poContainerBuilder.RegisterType<cEventService>().AsImplementedInterfaces();


            poContainerBuilder.RegisterType<cDateTimeService>().AsSelf();
            // The existing SystemClock singleton is handed out as IClock instead of being
            // constructed by the container.
            poContainerBuilder.RegisterInstance(NodaTime.SystemClock.Instance).As<NodaTime.IClock>();

            poContainerBuilder.RegisterType<cAuditLogService>().As<IAuditLogService>().SingleInstance();


            poContainerBuilder.RegisterType<cDefaultFormattingService>().AsImplementedInterfaces().AsSelf();

            // With no As clause, Autofac registers these two under their own type only.
            poContainerBuilder.RegisterType<Valrolin.mylife.Client.Report.SuccessReport.cTimeInTargetRange>();
            poContainerBuilder.RegisterType<cSuccessReportService>();
            poContainerBuilder.RegisterType<cAuditLogService>().SingleInstance();


            poContainerBuilder.RegisterType<cActivityFactory>().AsSelf();

            poContainerBuilder.RegisterType<cCgmDataCache>().As<ICgmDataCache>().SingleInstance();
        }
    }
}
