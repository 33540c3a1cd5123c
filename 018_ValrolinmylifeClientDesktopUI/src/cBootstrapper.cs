/*
 * Builds the application's Autofac container from the data, core, UI resource, client and desktop
 * modules and publishes it through CommonServiceLocator. A lazily created static instance exposes
 * properties that resolve the main window, search control and startup-and-cleanup object from that
 * locator on each access. Run has to be called once before any of those properties or other
 * ServiceLocator lookups are used.
 */
using System.Windows;
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using CommonServiceLocator;
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.Controls;
using Valrolin.mylife.Client.CommonUI.DesignTimeData;
using Valrolin.mylife.Client.CommonUI.Models;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.DesktopUI.Code;
using Valrolin.mylife.Client.DesktopUI.Controls;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Report;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Startup;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.CommonUIResources;
using Valrolin.mylife.Data.Desktop;

namespace Valrolin.mylife.Client.DesktopUI
{
    public class cBootStrapper
    {
        private static cBootStrapper moBootstrapper;
        #region Construction and Destruction

        private cBootStrapper()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Created on first access; every later call returns that same object.
        /// </summary>
        public static cBootStrapper Instance
        {
            get { return moBootstrapper ?? (moBootstrapper = new cBootStrapper()); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Module order matters: in Autofac a later registration for the same service becomes the
        /// default, so where modules overlap, those registered nearer the end, such as the desktop
        /// module, take precedence.
        /// </summary>
        public void Run()
        {
            var oContainerBuilder = new ContainerBuilder();

            // Data
            oContainerBuilder.RegisterModule(new cDesktopDataModule());

            // Core
            oContainerBuilder.RegisterModule(new cCoreCommonModule());

            // UI Core 
            oContainerBuilder.RegisterModule(new cUICoreResourcesModule());

            // Client
            oContainerBuilder.RegisterModule(new cClientCommonUiModule());
            oContainerBuilder.RegisterModule(new cCoreApplanguageModule());
            oContainerBuilder.RegisterModule(new cReportsModule());
            oContainerBuilder.RegisterModule(new cClientEntitiesModule());
            // Fully qualified because Valrolin.mylife.Data.Desktop is also imported and brings in
            // its own data module.
            oContainerBuilder.RegisterModule(new Valrolin.mylife.Data.cDataModule());
            oContainerBuilder.RegisterModule(new cClientServicesModule());

            // UI
            oContainerBuilder.RegisterModule(new cDesktopModule());
            oContainerBuilder.RegisterType<ExportSVGControl>().AsImplementedInterfaces();

            oContainerBuilder.RegisterType<cBootStrapper>().SingleInstance();
            oContainerBuilder.RegisterType<cMessageService>().As<iMessageService>().SingleInstance();

            // The container is held only by the locator created next; the provider lambda returns
            // that same locator on every call.
            IContainer moContainer = oContainerBuilder.Build();

            var loAutofacCsl = new AutofacServiceLocator(moContainer);
            ServiceLocator.SetLocatorProvider(() => loAutofacCsl);
        }

        public cMainWindow MainWindow
        {
            // Each of these properties resolves on every get, so the object's lifetime follows its
            // container registration rather than this class.
            get { return ServiceLocator.Current.GetInstance<cMainWindow>(); }
        }

        public cSearchControl SearchControl
        {
            get { return ServiceLocator.Current.GetInstance<cSearchControl>(); }
        }

        public cApplicationStartupAndCleanup ApplicationStartupAndCleanup
        {
            get { return ServiceLocator.Current.GetInstance<cApplicationStartupAndCleanup>(); }
        }

        public static void Cleanup()
        {
        }
        #endregion
    }
}
