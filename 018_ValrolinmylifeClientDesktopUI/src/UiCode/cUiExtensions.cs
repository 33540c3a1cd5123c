/*
 * Copies column settings between a cTableSetup and a grid's columns, which are looked up by column
 * ID in a dictionary. ApplyTableSetupTo hides the columns marked invisible, then sets width, order
 * and sort on the visible ones. Any setting whose column is missing or cannot be updated is
 * removed from the setup, logged and returned to the caller. UpdateTableSetupFrom writes the
 * grid's current state back into the setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Valrolin.mylife.Client.CommonUI.Controls;
using Valrolin.mylife.Core.Common.Tables;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.DesktopUI.UiCode
{
    public static class cUiExtensions
    {
        #region public

        /// <summary>
        ///     Applys the specified column setting to the grid.
        /// </summary>
        /// <param name="self">The column setting.</param>
        /// <param name="poGridMap">The grid map.</param>
        /// <returns>removed columns</returns>
        public static List<sColumnSetting> ApplyTableSetupTo(this cTableSetup self,
            Dictionary<string, DataGridColumn> poGridMap)
        {
            var loItemsToRemove = new List<sColumnSetting>();
            // ToList takes a snapshot, so removing a setting inside the catch does not change the
            // sequence that is being enumerated.
            foreach (var loItem in self.ColumnSettings.Where(item => item.Visible == false).ToList())
            {
                try
                {
                    // A ColumnID that is not in the map throws KeyNotFoundException, and the catch
                    // below drops that setting.
                    poGridMap[loItem.ColumnID].Visibility = Visibility.Hidden;
                }
                catch (Exception loException)
                {
                    self.ColumnSettings.Remove(loItem);
                    aLogger.LogException(self, loException);
                    loItemsToRemove.Add(loItem);
                }
            }

            // Visible settings are applied in ascending DisplayIndex order.
            foreach (var loItem in self.ColumnSettings.Where(item => item.Visible)
                .OrderBy(x => x.DisplayIndex))
                try
                {
                    var loColumn = poGridMap[loItem.ColumnID];
                    loColumn.Visibility = self.IsVisible(loItem.ColumnID, false).AsVisibility();
                    if (loColumn.Visibility != Visibility.Visible)
                    {
                        // If IsVisible reports false for an entry marked visible, the method
                        // returns null at once, skips the remaining columns and does not return
                        // the settings already removed.
                        return null;
                    }

                    // A column without a stored width falls back to 30 and one without a stored
                    // display index falls back to 0.
                    loColumn.Width = new DataGridLength(self.WidthFor(loItem.ColumnID, 30));
                    loColumn.DisplayIndex = self.DisplayIndexFor(loItem.ColumnID, 0);
                    loColumn.SortDirection = self.SortDirectionFor(loItem.ColumnID);
                }
                catch (Exception loException)
                {
                    self.ColumnSettings.Remove(loItem);
                    aLogger.LogException(self, loException);
                    loItemsToRemove.Add(loItem);
                }

            return loItemsToRemove;
        }

        /// <summary>
        ///     Updates the column setting from the grid.
        /// </summary>
        /// <param name="self">The column setting.</param>
        /// <param name="poGridMap">The grid map.</param>
        public static void UpdateTableSetupFrom(this cTableSetup self, Dictionary<string, DataGridColumn> poGridMap)
        {
            // Every grid column is written back, including columns that have no setting yet.
            foreach (var loColumnItem in poGridMap)
            {
                var loColumn = loColumnItem.Value;
                self.UpdateVisibility(loColumnItem.Key, loColumn.Visibility == Visibility.Visible);

                if (loColumn.Visibility != Visibility.Visible)
                {
                    // A hidden column stores display index 0 and no sort direction, and its stored
                    // width is left unchanged.
                    self.UpdateDisplayIndex(loColumnItem.Key, 0);
                    self.UpdateSortDirection(loColumnItem.Key, null);
                    continue;
                }

                // DisplayValue is the rendered width in device-independent units, not a star or
                // auto width.
                self.UpdateWidth(loColumnItem.Key, loColumn.Width.DisplayValue);
                self.UpdateDisplayIndex(loColumnItem.Key, loColumn.DisplayIndex);
                self.UpdateSortDirection(loColumnItem.Key, loColumn.SortDirection);
            }
        }

        #endregion
    }
}
