/*
 * Autofac module that registers every type in this assembly as a single shared instance, except
 * six types that are then registered one by one. Most of those six are also singletons and are
 * exposed under their implemented interfaces. The exception is cPatientSelectionControl, which
 * gets a new instance on each resolve.
 */
using System.Reflection;
using Autofac;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.CommonUI.Models;
using Valrolin.mylife.Client.Services;

namespace Valrolin.mylife.Client.CommonUI
{
	public class cClientCommonUiModule : Autofac.Module
	{
		protected override void Load(ContainerBuilder poContainerBuilder)
		{
			Assembly oCurrentAssembly = Assembly.GetExecutingAssembly();
			// By default a scanned type is registered only as itself, so interface lookups for the
			// excluded types depend on the explicit registrations below.
			poContainerBuilder.RegisterAssemblyTypes(oCurrentAssembly)
				.Except<cUploadSelector>()
				.Except<cQuartileTypeSelector>()
				.Except<cSearchResultsPage>()
				.Except<cPatientSelectionControl>()
				.Except<cMainWindow>()
				.Except<cCurrentPatientChangeNotifier>()
				.SingleInstance();
			// These two types are not excluded from the scan, so they are registered twice;
			// Autofac uses the later registration as the default.
			poContainerBuilder.RegisterType<cDateRangeControl>().As<cDateRangeControl>().SingleInstance();
			poContainerBuilder.RegisterType<cDashboardDateRangeControl>().As<cDashboardDateRangeControl>().SingleInstance();
			poContainerBuilder.RegisterType<cQuartileTypeSelector>().AsSelf().SingleInstance();
			poContainerBuilder.RegisterType<cSearchResultsPage>().AsSelf().AsImplementedInterfaces().SingleInstance();
			poContainerBuilder.RegisterType<cUIChartAndStatisticsDataService>().AsSelf().AsImplementedInterfaces()
				.SingleInstance();
			poContainerBuilder.RegisterType<cMainWindow>().AsSelf().AsImplementedInterfaces().SingleInstance();
			// Without SingleInstance, Autofac creates a new instance for each dependency.
			poContainerBuilder.RegisterType<cPatientSelectionControl>().AsSelf();
			// One notifier is shared by every consumer, so all subscribed view models see the same
			// patient changes.
			poContainerBuilder.RegisterType<cCurrentPatientChangeNotifier>().AsSelf().AsImplementedInterfaces().SingleInstance();
		}
	}
}
