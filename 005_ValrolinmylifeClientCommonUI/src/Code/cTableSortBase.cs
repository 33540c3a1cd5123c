/*
 * Non-generic IComparer base for sorting items of type T. A subclass picks one comparison by
 * assigning moComparerInUse, and Compare casts both objects to T and hands them to it. The helper
 * comparers apply the fixed sort direction by swapping their operands.
 */
using System;
using System.Collections;
using System.ComponentModel;
using NodaTime;

namespace Valrolin.mylife.Client.CommonUI.Code
{
    public class cTableSortBase<T> : IComparer
    {
        protected delegate int SortComparer(T x, T y);
        /// <summary>
        /// Has to be assigned before Compare runs, since Compare invokes it directly.
        /// </summary>
        protected SortComparer moComparerInUse;
        protected readonly ListSortDirection moSortDirection;

        protected cTableSortBase(ListSortDirection poSortDirection)
        {
            moSortDirection = poSortDirection;
        }

        public int Compare(object x, object y)
        {
            // An argument that is not a T makes the cast throw InvalidCastException.
            T oFirstObject = (T)x;
            T oSecondObject = (T)y;
            return moComparerInUse(oFirstObject, oSecondObject);
        }

        /// <summary>
        /// Treats every pair as equal, so sorting does not reorder by any column.
        /// </summary>
        protected int EmptyComparer(T x, T y)
        {
            return 0;
        }

        protected int CompareStrings(string x, string y)
        {
            if (moSortDirection == ListSortDirection.Ascending)
            {
                return String.Compare(x, y, StringComparison.OrdinalIgnoreCase);
            }
            // For a descending sort the operands are swapped rather than the result negated. For
            // example, "abc" vs "ABD" gives a positive result here.
            return String.Compare(y, x, StringComparison.OrdinalIgnoreCase);
        }

        protected int CompareLongs(long x, long y)
        {
            if (moSortDirection == ListSortDirection.Ascending)
            {
                return x.CompareTo(y);
            }
            return y.CompareTo(x);
        }

        protected int CompareLocalDate(LocalDate? x, LocalDate? y)
        {
            if (moSortDirection == ListSortDirection.Ascending)
            {
                // A null date compares as default(LocalDate), so nulls sort together with that
                // value.
                return x.GetValueOrDefault().CompareTo(y.GetValueOrDefault());
            }
            return y.GetValueOrDefault().CompareTo(x.GetValueOrDefault());
        }

    }
}
