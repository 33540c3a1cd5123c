/*
 * Holds column settings, merges new ones by table and column, clones with a separate list, and
 * compares instances list-wise.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Valrolin.mylife.Core.Common.Tables;

namespace Valrolin.mylife.Data.Entities
{
    [DataContract()]
    public class cTableSettingsDTO : cDataTransferObjectBase
    {
        [DataMember(Name = nameof(ColumnSettings))]
        public List<sColumnSetting> ColumnSettings { get; set; } = new List<sColumnSetting>();

        public void UpdateWith(List<sColumnSetting> poNewSettings)
        {
            if (poNewSettings.Count == 0)
            {
                return;
            }
            foreach (var newSetting in poNewSettings)
            {
                var loSetting = newSetting;
                // A match needs both TableName and ColumnID to be equal. The TableName test below
                // is what tells a found entry apart from the default that FirstOrDefault gives
                // when nothing matches.
                var loExisting = ColumnSettings.Where(item => ((item).TableName == loSetting.TableName) && ((item).ColumnID == loSetting.ColumnID)).FirstOrDefault();
                if (!string.IsNullOrEmpty(loExisting.TableName))
                {
                    ColumnSettings.Remove(loExisting);
                }

                // The new entry is always appended, so a replaced setting moves to the end. For
                // example, [A,B] updated with a new A becomes [B,A'].
                ColumnSettings.Add(newSetting);
            }
        }

        public override object Clone()
        {
            var loReturnValue = (cTableSettingsDTO)base.Clone();
            var loOldValues = loReturnValue.ColumnSettings;
            // The copy gets a fresh list holding the same elements, so adding or removing on one
            // object's list leaves the other's alone.
            loReturnValue.ColumnSettings = new List<sColumnSetting>();
            loReturnValue.ColumnSettings.AddRange(loOldValues);
            return loReturnValue;
        }

        public static bool ObjectsAreEqual(cTableSettingsDTO poPref1, cTableSettingsDTO poPref2)
        {
            if (poPref1 == poPref2)
            {
                return true;
            }
            if ((poPref1 == null) || (poPref2 == null))
            {
                return false;
            }

            return ObjectsAreEqual(poPref1.ColumnSettings, poPref2.ColumnSettings, sColumnSetting.ObjectsAreEqual);
        }
    }
}
