using System.Threading.Tasks;
using Valrolin.mylife.Client.Charts.Charts;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Reports
{
    /// <summary>
    /// Sends a cMylifeChart as SVG, asynchronously returning a string.
    /// </summary>
    public interface iSVGExport
    {
        Task<string> SendSvgChart(cMylifeChart poChart);  
    }
}
