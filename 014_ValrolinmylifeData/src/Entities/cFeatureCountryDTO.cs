/*
 * Holds one feature-to-country switch with an edit timestamp as a plain class, with no base type
 * and no DataMember attributes.
 */
using System;

namespace Valrolin.mylife.Data.Entities
{
    public class cFeatureCountryDTO
    {
        public int Id { get; set; }

        public int FeatureId { get; set; }

        public string Country { get; set; }

        public bool IsActive { get; set; }

        public DateTime LastEditTimeStamp { get; set; }
    }
}
