using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Valrolin.mylife.Core.Common.Tables;

namespace Valrolin.mylife.Client.CommonUI.Controls
{
    /// <summary>
    /// The program's data grid. A click on a column header turns the column's MylifeSortDirection
    /// and hands the sort to PerformSortOnColumn; the column layout is read and restored as a
    /// cTableSetup, the columns named by DataGridUtil.Name.
    /// </summary>
    public class cDataGrid : DataGrid
    {
        #region Events

        public event EventHandler<DataGridColumn> PerformSortOnColumn;

        #endregion

        #region Public Properties

        /// <summary>
        /// The table the column setup is saved for.
        /// </summary>
        public eTable Table { get; set; }

        #endregion

        #region Public Methods

        public void ScrollToItem(object poItem, bool pbSelect)
        {
            if (pbSelect)
            {
                SelectedItem = poItem;
            }
            ScrollIntoView(poItem);
        }

        public cTableSetup GetColumns()
        {
            var lcolSettings = Columns.Select(loColumn => new sColumnSetting
            {
                TableName = Table.ToString(),
                ColumnID = loColumn.GetName(),
                Visible = loColumn.Visibility == Visibility.Visible,
                Width = loColumn.ActualWidth,
                DisplayIndex = loColumn.DisplayIndex,
                SortDirection = loColumn.SortDirection
            }).ToList();
            return new cTableSetup(Table, lcolSettings);
        }

        public void SetColumns(cTableSetup poSetup)
        {
            foreach (DataGridColumn loColumn in Columns.OrderBy(loItem => poSetup.DisplayIndexFor(loItem.GetName(), loItem.DisplayIndex)).ToList())
            {
                string lsColumnID = loColumn.GetName();
                loColumn.Visibility = poSetup.IsVisible(lsColumnID, loColumn.Visibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
                loColumn.Width = new DataGridLength(poSetup.WidthFor(lsColumnID, loColumn.ActualWidth));
                loColumn.DisplayIndex = poSetup.DisplayIndexFor(lsColumnID, loColumn.DisplayIndex);
                loColumn.SortDirection = poSetup.SortDirectionFor(lsColumnID);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The sort is left to PerformSortOnColumn when a handler is attached: the clicked column
        /// turns to Ascending (or from Ascending to Descending), all others to None.
        /// </summary>
        protected override void OnSorting(DataGridSortingEventArgs poArgs)
        {
            if (PerformSortOnColumn == null)
            {
                base.OnSorting(poArgs);
                return;
            }

            poArgs.Handled = true;
            eMylifeSortDirection leDirection = poArgs.Column.GetMylifeSortDirection() == eMylifeSortDirection.Ascending ? eMylifeSortDirection.Descending : eMylifeSortDirection.Ascending;
            foreach (DataGridColumn loColumn in Columns)
            {
                loColumn.SetMylifeSortDirection(eMylifeSortDirection.None);
                loColumn.SortDirection = null;
            }
            poArgs.Column.SetMylifeSortDirection(leDirection);
            poArgs.Column.SortDirection = leDirection == eMylifeSortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
            PerformSortOnColumn(this, poArgs.Column);
        }

        #endregion
    }
}
