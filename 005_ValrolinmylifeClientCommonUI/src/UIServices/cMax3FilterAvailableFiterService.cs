/*
 * Derives from the filter selector service and only adds two read-only settings: a flag that is
 * true and a limit of 3.
 */
using Valrolin.mylife.Client.Services;

namespace Valrolin.mylife.Client.CommonUI.UIServices
{
    public class cMax3FilterAvailableFiterService : cUIFilterSelectorService
    {
        public bool UseMaxAmountOfFilter { get; } = true;
        public int MaxAmountOfFilter { get; }  = 3;

        public cMax3FilterAvailableFiterService(IExecutionContext poExeCutionContest) : base(poExeCutionContest)
        {
        }
    }
}
