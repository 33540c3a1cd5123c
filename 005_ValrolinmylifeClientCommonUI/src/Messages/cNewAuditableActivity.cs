using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Report.ViewModels;
using Valrolin.mylife.Data;

namespace Valrolin.mylife.Client.CommonUI.Messages
{
    /// <summary>
    /// Message wrapping one activity in a public field; it has no behavior of its own.
    /// </summary>
    public class cNewAuditableActivity
    {
        public cActivity Activity;
    }
}
