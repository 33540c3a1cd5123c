/*
 * Holds the data for a blood-glucose distribution pie: a list of series items plus eight BGRanges
 * snapshots, one for day, one for night and one each for before and after breakfast, lunch and
 * dinner. Serialize turns the whole object, nested structs included, into JSON through Newtonsoft.
 */
using Dorbetia.UI.SvgCharts.Model;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Valrolin.mylife.Client.Charts.Charts.Models
{
    public class cBGDistributionPieData
    {
        public List<cSeriesItem> BGEventList { get; set; }

        public BGRanges Day { get; set; }

        public BGRanges Night { get; set; }

        public BGRanges BeforeBreakfast { get; set; }

        public BGRanges AfterBreakfast { get; set; }

        public BGRanges BeforeLunch { get; set; }

        public BGRanges AfterLunch { get; set; }

        public BGRanges BeforeDinner { get; set; }

        public BGRanges AfterDinner { get; set; }

        /// <summary>
        /// Immutable count triple with an Active flag, set only through the constructor; its
        /// get-only properties are still written to JSON.
        /// </summary>
        public struct BGRanges
        {
            public BGRanges(int below, int inRange, int above, bool active)
            {
                Below = below;
                Above = above;
                InRange = inRange;
                Active = active;
            }

            public int Below { get; }

            public int Above { get; }

            public int InRange { get; }

            public bool Active { get; }
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
