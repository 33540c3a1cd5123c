/*
 * Shows events in a data grid and reacts to right-button releases on it. It walks the visual tree
 * from the hit element up to a cell and then its row, and dispatches on the cell's column name.
 * The result is an edit request or a note or device-information popup placed over the cell. Saves
 * from the note popup are forwarded through EventManipulatedEvent. On each DataContext change it
 * moves the SelectItemOnDataGrid subscription from the old cChronologicalView to the new one, so
 * the grid scrolls to items the view model selects.
 */
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
using Valrolin.mylife.Client.DesktopUI.DialogWindows;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Core.AppLanguage;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for ChronologicalView.xaml
    /// </summary>
    public partial class ChronologicalView : UserControlViewBase
    {
        /// <summary>
        /// Raised with the row's presenter when the edit column is right-clicked and that presenter
        /// holds an event.
        /// </summary>
        public event EventHandler<cEventPresenter> EditEventEvent;

        /// <summary>
        /// Raised with the cEvent passed back by the note popup's save, just before that popup
        /// closes.
        /// </summary>
        public event EventHandler<cEvent> EventManipulatedEvent;

        public ChronologicalView()
        {
            InitializeComponent();

            // Subscribed in the constructor so that the very first DataContext assignment also
            // wires up scrolling.
            DataContextChanged += ChronologicalView_DataContextChanged;
        }

        private void DataGrid_MouseRightButtonUp(object poSender, MouseButtonEventArgs poEventARgs)
        {
            // OriginalSource is the innermost element hit, often a visual deep inside a cell
            // template, hence the upward walk that follows.
            DependencyObject loDependencyObject = (DependencyObject)poEventARgs.OriginalSource;

            // iteratively traverse the visual tree
            while ((loDependencyObject != null) &&
                    (!(loDependencyObject is DataGridCell)) &&
                    (!(loDependencyObject is DataGridColumnHeader)))
            {
                loDependencyObject = VisualTreeHelper.GetParent(loDependencyObject);
            }

            // Reaching the root without meeting a cell or header means the click was outside both,
            // and nothing happens.
            if (loDependencyObject == null)
                return;

            // A right-click on a column header returns without triggering any cell action.
            if (loDependencyObject is DataGridColumnHeader)
            {
                var poColumnHeader = loDependencyObject as DataGridColumnHeader;
                string lsColumnName = GetColumnName(poColumnHeader.Column);
                var lnColumnIndex = poColumnHeader.Column.DisplayIndex;

                return;

            }

            if (loDependencyObject is DataGridCell)
            {
                // The cell is kept because its column is needed after the walk continues up to the
                // row.
                var loCell = loDependencyObject as DataGridCell;
                // navigate further up the tree
                while ((loDependencyObject != null) && !(loDependencyObject is DataGridRow))
                {
                    loDependencyObject = VisualTreeHelper.GetParent(loDependencyObject);
                }

                if (loDependencyObject == null)
                    return;
                var loDataGridRow = loDependencyObject as DataGridRow;
                ExecuteActionOnColumnCell(loDataGridRow, loCell);
            }

        }
        private int FindRowIndex(DataGridRow poRow)
        {
            DataGrid myDataGrid = ItemsControl.ItemsControlFromItemContainer(poRow) as DataGrid;
            int index = myDataGrid.ItemContainerGenerator.IndexFromContainer(poRow);

            return index;
        }
        private string GetColumnName(DataGridColumn poColumnName)
        {
            return DataGridUtil.GetName(poColumnName);
        }
        /// <summary>
        /// Executes an action on a column Cell
        /// </summary>
        /// <param name="poRow"></param>
        /// <param name="poCell"></param>
        private void ExecuteActionOnColumnCell(DataGridRow poRow, DataGridCell poCell)
        {
            // string.Equals is an ordinal, case-sensitive comparison; any column name other than
            // the three below does nothing.
            var lsColumnName = GetColumnName(poCell.Column);
            // Grid rows are cPositionModel wrappers, and the presenter itself sits in Model.
            var loEvent = poRow.Item as cPositionModel<cEventPresenter>;

            if (lsColumnName.Equals("EditColumn"))
            {
                // Rows whose presenter wraps no event are ignored for editing.
                if (loEvent.Model.Event != null)
                    EditEventEvent?.Invoke(this, loEvent.Model);
            }
            else if (lsColumnName.Equals("NoteColumn"))
                DisplayShowEditNotePopup(loEvent.Model, poCell);
            else if (lsColumnName.Equals("InfoFromDeviceColumn"))
                DisplayShowInfoFromDevicePopup(loEvent.Model, poCell);

        }

        private void DisplayShowInfoFromDevicePopup(cEventPresenter poEvent, DataGridCell poCell)
        {
            // Without device information there is nothing to show, so no popup opens.
            if (string.IsNullOrWhiteSpace(poEvent.InformationFromDevice)) return;
            var loViewModel = new cChronologicalViewPopup(MylifeTranslation.Information, cChronologicalViewPopup.ePopupMode.InformationFromDevice, poEvent);
            var loWindow = new DialogWindows.ChronologicalViewPopup();
            loWindow.DataContext = loViewModel;
            SetPosition(loWindow, poCell.PointToScreen(new Point(0, 0)), poCell);
            // The popup is opened modelessly with Show, so the grid stays usable; cancelling just
            // closes the window.
            loViewModel.CancelEvent += (sender, args) => loWindow.Close();
            loWindow.Show();
        }
        /// <summary>
        /// Opens the note popup, in editing mode when the event has no comment yet and in reading
        /// mode otherwise.
        /// </summary>
        private void DisplayShowEditNotePopup(cEventPresenter poEvent, DataGridCell poCell)
        {
            var leMode = cChronologicalViewPopup.ePopupMode.NoteReading;
            if (string.IsNullOrWhiteSpace(poEvent.UserComment))
                leMode = cChronologicalViewPopup.ePopupMode.NoteEditing;
            var loViewModel = new cChronologicalViewPopup(MylifeTranslation.Edit, leMode, poEvent);
            var loWindow = new ChronologicalViewPopup();
            loWindow.DataContext = loViewModel;
            SetPosition(loWindow, poCell.PointToScreen(new Point(0, 0)), poCell);
            loViewModel.CancelEvent += (sender, args) => loWindow.Close();
            // Listeners are notified before the window closes, receiving the event the view model
            // passes with its save.
            loViewModel.SaveEventEvent += (sender, args) =>
            {
                EventManipulatedEvent?.Invoke(this, args);
                loWindow.Close();
            };
            loWindow.Show();
        }
        /// <summary>
        /// Places a popup over a cell, keeping it within the cell's right edge when it would
        /// otherwise overflow.
        /// </summary>
        private void SetPosition(Window poWindow, Point poUpperLeftCorner, FrameworkElement poParentElement)
        {
            //Screen coordinate
            Point loPoint = poParentElement.PointToScreen(new Point(0, 0));
            // The DPI of the main window divided by 96 gives the scale factor, for example 144 DPI
            // gives 1.5. This converts the device pixels returned by PointToScreen into WPF
            // device-independent units.
            System.Drawing.Graphics loGraphics = System.Drawing.Graphics.FromHwnd(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
            double lnDpiX = loGraphics.DpiX / 96.0f;
            double lnDpiY = loGraphics.DpiY / 96.0f;
            poUpperLeftCorner.X = poUpperLeftCorner.X / lnDpiX;
            poUpperLeftCorner.Y = poUpperLeftCorner.Y;
            loPoint.X = loPoint.X / lnDpiX;
            loPoint.Y = loPoint.Y / lnDpiY;

            // Example with a cell at X=100, width 200 and a popup 250 wide: 100+250 exceeds 300,
            // so Left = 100+200-250-30 = 20; a popup 150 wide fits and keeps Left = 100.
            if (poUpperLeftCorner.X + poWindow.Width > loPoint.X + poParentElement.ActualWidth)
                poWindow.Left = loPoint.X + poParentElement.ActualWidth - poWindow.Width - 30;
            else
                poWindow.Left = poUpperLeftCorner.X;

            // The top is aligned with the cell's top edge, so the popup covers the cell rather
            // than opening below it.
            poWindow.Top = loPoint.Y;
        }

        #region [Events handling]

        /// <summary>
        /// When the datacontext changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChronologicalView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null && e.OldValue is cChronologicalView)
            {
                cChronologicalView loOldViewModel = (cChronologicalView)e.OldValue;
                // Detaching keeps a replaced view model from scrolling this grid once it is no
                // longer the DataContext.
                loOldViewModel.SelectItemOnDataGrid -= grData.ScrollToItem;
            }

            if (e.NewValue != null && e.NewValue is cChronologicalView)
            {
                cChronologicalView loViewModel = (cChronologicalView)e.NewValue;
                // grData.ScrollToItem is the handler, so each SelectItemOnDataGrid raised by the
                // view model scrolls the grid to that item.
                loViewModel.SelectItemOnDataGrid += grData.ScrollToItem;
            }
        }

        #endregion [Events handling]
    }
}
