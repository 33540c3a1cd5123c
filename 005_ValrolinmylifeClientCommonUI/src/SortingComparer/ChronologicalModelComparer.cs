/*
 * Orders event presenters latest first: TimeValueAsDateTime is compared with the arguments
 * swapped, so a later first value gives a negative result.
 */
using System.Collections.Generic;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;

namespace Valrolin.mylife.Client.CommonUI.SortingComparer
{
    public class ChronologicalModelComparer : IComparer<cEventPresenter>
    {
        public int Compare(cEventPresenter poFirstEvent, cEventPresenter poSecondEvent)
        {
            
            return poSecondEvent.TimeValueAsDateTime.CompareTo(poFirstEvent.TimeValueAsDateTime);
        }
    }
}
