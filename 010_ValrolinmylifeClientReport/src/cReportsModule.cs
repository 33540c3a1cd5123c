/*
 * Registers this assembly's types with Autofac under the interfaces they implement. It also
 * registers the four indicator calculators as their own concrete types, so they can be resolved
 * directly.
 */
using Autofac;
using System.Reflection;
using Valrolin.mylife.Client.Report.SuccessReport;

namespace Valrolin.mylife.Client.Report
{
	public class cReportsModule : Autofac.Module
	{
    #region Overrides

    protected override void Load(ContainerBuilder pContainerBuilder)
    {
      var executingAssembly = Assembly.GetExecutingAssembly();
      pContainerBuilder.RegisterAssemblyTypes(executingAssembly)
        .AsImplementedInterfaces();

			pContainerBuilder.RegisterType<cBgTrackingFrequency>();
			pContainerBuilder.RegisterType<cAvgHypos>();
			pContainerBuilder.RegisterType<cStandardDeviation>();
			pContainerBuilder.RegisterType<cAvgBGReadings>();
    }
    #endregion // Overrides
  }
}
