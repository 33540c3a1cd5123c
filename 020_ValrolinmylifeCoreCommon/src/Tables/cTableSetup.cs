/*
 * Holds one table's column settings as a list of struct records. Lookups by column id fall back to
 * a caller-supplied default when no record exists. Reads go through FindSetting. Writes go through
 * Update, which copies the matching record, changes the copy and writes it back, or appends a new
 * record tagged with the table name. The list passed to the constructor is kept, not copied, so
 * every update lands in the caller's list.
 */
#region Namespaces

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

#endregion

namespace Valrolin.mylife.Core.Common.Tables
{
    /// <summary>
    /// The column settings of one table. Each Update method changes the setting of the column, or
    /// adds one for a column that has none yet.
    /// </summary>
    public class cTableSetup
    {
        #region Constructor

        public cTableSetup(eTable peTable, List<sColumnSetting> pcolColumnSettings)
        {
            mtTableName = peTable.ToString();
            ColumnSettings = pcolColumnSettings;
        }

        #endregion

        #region Public Properties

        public List<sColumnSetting> ColumnSettings { get; }

        #endregion

        #region Public Methods

        public bool IsVisible(string ptColumnID, bool pbDefault)
        {
            // A missing setting gives the default; a found one gives its stored flag, even when
            // that flag is false.
            return FindSetting(ptColumnID)?.Visible ?? pbDefault;
        }

        public double WidthFor(string ptColumnID, double pdDefault)
        {
            // Width is nullable, so a found setting that never stored a width also gives the
            // default.
            return FindSetting(ptColumnID)?.Width ?? pdDefault;
        }

        public int DisplayIndexFor(string ptColumnID, int piDefault)
        {
            return FindSetting(ptColumnID)?.DisplayIndex ?? piDefault;
        }

        public ListSortDirection? SortDirectionFor(string ptColumnID)
        {
            // Null both when no setting exists and when one stores no direction.
            return FindSetting(ptColumnID)?.SortDirection;
        }

        public void UpdateVisibility(string ptColumnID, bool pbVisible)
        {
            Update(ptColumnID, (ref sColumnSetting loSetting) => loSetting.Visible = pbVisible);
        }

        /// <summary>
        /// A column that is made visible is placed after all other visible columns.
        /// </summary>
        public void UpdateVisibilityToLast(string ptColumnID, bool pbVisible)
        {
            if (pbVisible)
            {
                // The column itself is left out so its own old index can't push it further right.
                // Example: other visible columns at 0, 2 and 5 give 6, while no other visible
                // column gives -1 and so index 0.
                int liLastIndex = ColumnSettings.Where(loSetting => loSetting.Visible && loSetting.ColumnID != ptColumnID)
                                                .Select(loSetting => loSetting.DisplayIndex)
                                                .DefaultIfEmpty(-1)
                                                .Max();
                UpdateDisplayIndex(ptColumnID, liLastIndex + 1);
            }
            // Runs after the display index update; if no setting existed, that call created it and
            // this one finds it.
            UpdateVisibility(ptColumnID, pbVisible);
        }

        public void UpdateWidth(string ptColumnID, double pdWidth)
        {
            Update(ptColumnID, (ref sColumnSetting loSetting) => loSetting.Width = pdWidth);
        }

        public void UpdateDisplayIndex(string ptColumnID, int piDisplayIndex)
        {
            Update(ptColumnID, (ref sColumnSetting loSetting) => loSetting.DisplayIndex = piDisplayIndex);
        }

        public void UpdateSortDirection(string ptColumnID, ListSortDirection? peSortDirection)
        {
            Update(ptColumnID, (ref sColumnSetting loSetting) => loSetting.SortDirection = peSortDirection);
        }

        #endregion

        #region Private Methods

        private sColumnSetting? FindSetting(string ptColumnID)
        {
            // Matches on ColumnID alone, without comparing TableName; with duplicate ids the first
            // one wins.
            int liIndex = ColumnSettings.FindIndex(loItem => loItem.ColumnID == ptColumnID);
            return liIndex < 0 ? null : ColumnSettings[liIndex];
        }

        private delegate void dChange(ref sColumnSetting poSetting);

        private void Update(string ptColumnID, dChange poChange)
        {
            int liIndex = ColumnSettings.FindIndex(loItem => loItem.ColumnID == ptColumnID);
            // sColumnSetting is a struct, so this is a copy; the change only takes effect through
            // the write-back below.
            sColumnSetting loSetting = liIndex < 0 ? new sColumnSetting { TableName = mtTableName, ColumnID = ptColumnID } : ColumnSettings[liIndex];
            poChange(ref loSetting);
            if (liIndex < 0)
            {
                ColumnSettings.Add(loSetting);
            }
            else
            {
                ColumnSettings[liIndex] = loSetting;
            }
        }

        #endregion

        #region Private Fields

        private readonly string mtTableName;

        #endregion
    }
}
