/*
 * Contract for a UI control that holds an aDorbetiaChart and forwards its lifecycle steps to it.
 */
namespace Dorbetia.UI.SvgCharts.Common
{
    public interface iDorbetiaChartControl
    {
        aDorbetiaChart GetChart();
        void Prepare();
        void ExportDataToChart();
        void Render();
        void Export();
    }
}
