/*
 * Keeps series items ordered by x in a SortedSet and serializes them as one JSON array.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Collections;

namespace Dorbetia.UI.SvgCharts.Model
{
    public class cSeriesItemList
    {

        public SortedSet<cSeriesItem> ItemList { get; set; }

        public cSeriesItemList()
        {
            this.ItemList = new SortedSet<cSeriesItem>(
                System.Collections.Generic.Comparer<cSeriesItem>.Create(
                    (a, b) =>
                    {
                        // Items whose x values are not both IComparable compare as equal, and so
                        // do items with equal x. SortedSet then ignores the later item on Add; for
                        // example, a second item with x=5 is dropped. Mixed x types, such as an
                        // Int32 and a String, make CompareTo throw ArgumentException.
                        return (
                            (a.x is IComparable && b.x is IComparable)  ? 
                            ((IComparable)a.x).CompareTo(b.x) :
                            0
                        );
                    }
                )
            );
        }

        public virtual String Serialize()
        {
            return JsonConvert.SerializeObject(this.ItemList);
        }
    }
}
