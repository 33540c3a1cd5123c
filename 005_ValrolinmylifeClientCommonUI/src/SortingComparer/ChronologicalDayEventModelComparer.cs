/*
 * Sorts day event models newest first by comparing the second argument's Date with the first's,
 * which reverses the natural order.
 */
using System.Collections.Generic;
using Valrolin.mylife.Client.Services.Reports;

namespace Valrolin.mylife.Client.CommonUI.SortingComparer
{
    public class ChronologicalDayEventModelComparer : IComparer<cDayEventSortModel>
    {
        public int Compare(cDayEventSortModel poFirstEvent, cDayEventSortModel poSecondEvent)
        {
            return poSecondEvent.Date.CompareTo(poFirstEvent.Date);
        }
    }
}
