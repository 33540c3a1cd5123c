using System;
using System.Collections.Generic;

namespace Valrolin.mylife.Core.Common.Tools
{
    /// <summary>
    /// Orders items from the largest to the smallest.
    /// </summary>
    public class cDescendedComparer<T> : IComparer<T> where T : IComparable<T>
    {
        public int Compare(T poFirst, T poSecond)
        {
            return Comparer<T>.Default.Compare(poSecond, poFirst);
        }
    }
}
