/*
 * Comparer that reports every pair of objects as equal, so it imposes no order.
 */
using System.Collections.Generic;

namespace Valrolin.mylife.Client.CommonUI.SortingComparer
{
    public class cNoSortingComparer : IComparer<object>
    {
        public int Compare(object x, object y)
        {
            return 0;
        }
    }
}
