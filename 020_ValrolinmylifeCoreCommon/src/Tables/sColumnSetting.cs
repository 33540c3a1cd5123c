using System.ComponentModel;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Core.Common.Tables
{
    /// <summary>
    /// Stored settings of one column of one table, keyed by TableName and ColumnID.
    /// </summary>
    [DataContract]
    public struct sColumnSetting
    {
        #region Public Properties

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public string ColumnID { get; set; }

        [DataMember]
        public bool Visible { get; set; }

        /// <summary>
        /// Null until a width was stored.
        /// </summary>
        [DataMember]
        public double? Width { get; set; }

        [DataMember]
        public int DisplayIndex { get; set; }

        [DataMember]
        public ListSortDirection? SortDirection { get; set; }

        #endregion

        #region Public Methods

        public static bool ObjectsAreEqual(sColumnSetting poSetting1, sColumnSetting poSetting2)
        {
            return poSetting1.Equals(poSetting2);
        }

        #endregion
    }
}
