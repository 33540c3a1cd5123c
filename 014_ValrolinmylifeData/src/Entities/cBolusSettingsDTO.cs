/*
 * Carries one bolus setting as a serializable string and offers a null-aware equality check for
 * it.
 */
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
    public class cBolusSettingsDTO : cDataTransferObjectBase
    {
        [DataMember(Name = nameof(BolusIncrementUnitsPerHour))]
        public string BolusIncrementUnitsPerHour { get; set; }
        
        /// <summary>
        /// The same instance or two nulls count as equal, and exactly one null as unequal.
        /// Otherwise the strings are compared ordinally, so "0.1" and "0.10" differ.
        /// </summary>
        public static bool ObjectsAreEqual(cBolusSettingsDTO poSettings1, cBolusSettingsDTO poSettings2)
        {
            if (poSettings1 == poSettings2) return true;
            if (poSettings1 == null || poSettings2 == null) return false;
            return poSettings1.BolusIncrementUnitsPerHour == poSettings2.BolusIncrementUnitsPerHour;
        }
    }
}
