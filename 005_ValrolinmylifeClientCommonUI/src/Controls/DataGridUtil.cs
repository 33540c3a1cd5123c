/*
 * Stores two values on each data grid column as WPF attached properties, with extension methods to
 * read and write them. cDataGrid reads Name as the column id when it saves and restores a
 * cTableSetup, and it flips MylifeSortDirection when a header is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolin.mylife.Client.CommonUI.Controls
{
    /// <summary>
    /// Attached properties of a data grid column: the name the sorting comparer sorts by, and the
    /// column's current sort direction.
    /// </summary>
    public static class DataGridUtil
    {
        #region Attached properties

        /// <summary>
        /// Defaults to null, so an unnamed column is saved with a null column id.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.RegisterAttached("Name", typeof(string), typeof(DataGridUtil), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to None; cDataGrid.OnSorting resets every column to None before it sets the
        /// clicked one.
        /// </summary>
        public static readonly DependencyProperty MylifeSortDirectionProperty =
            DependencyProperty.RegisterAttached("MylifeSortDirection", typeof(eMylifeSortDirection), typeof(DataGridUtil), new PropertyMetadata(eMylifeSortDirection.None));

        public static string GetName(this DataGridColumn poColumn)
        {
            return (string)poColumn.GetValue(NameProperty);
        }

        public static void SetName(this DataGridColumn poColumn, string ptName)
        {
            poColumn.SetValue(NameProperty, ptName);
        }

        public static eMylifeSortDirection GetMylifeSortDirection(this DataGridColumn poColumn)
        {
            return (eMylifeSortDirection)poColumn.GetValue(MylifeSortDirectionProperty);
        }

        public static void SetMylifeSortDirection(this DataGridColumn poColumn, eMylifeSortDirection peDirection)
        {
            poColumn.SetValue(MylifeSortDirectionProperty, peDirection);
        }

        #endregion
    }
}
