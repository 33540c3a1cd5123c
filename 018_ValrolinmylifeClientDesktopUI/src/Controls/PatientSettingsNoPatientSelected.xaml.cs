/*
 * Code-behind for a WPF patient list whose rows are split across two data grids,
 * PatientListDataGrid_bak and datagrid_rightColumn, which are scrolled together. The constructor
 * names every column and sets the starting sort state. When a cPatientSettingsNoPatientSelected
 * view model arrives as DataContext, the grid's sort requests and its column read/write are wired
 * to that view model. A row double-click asks the view model to select a patient. The scroll
 * handlers find each grid's inner ScrollViewer and copy vertical offsets (converted to rows via
 * the DefaultElementHeight resource) and horizontal offsets (in pixels) between the scroll
 * viewers.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Core.Common.Tables;
using System.Windows.Media;

namespace Valrolin.mylife.Client.DesktopUI.Controls {
    /// <summary>
    /// Interaction logic for PatientSettingsNoPatientSelected.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantExtendsListEntry")]
    public partial class PatientSettingsNoPatientSelected : UserControlViewBase {
        /// <summary>
        /// The column fields used by SetNames are assigned inside InitializeComponent, so SetNames
        /// has to run after it.
        /// </summary>
        public PatientSettingsNoPatientSelected() {
            this.InitializeComponent();
            this.SetNames();

            // The view model is usually set after construction, so the wiring to it happens in
            // this handler rather than in the constructor.
            DataContextChanged += OnDataContextChanged;
        }

        void OnDataContextChanged(object poSender, DependencyPropertyChangedEventArgs poArgs)
        {
            // A cleared DataContext leaves nothing to wire.
            if (this.DataContext == null)
            {
                return;
            }
            // This is a direct cast, so a DataContext of any other type throws
            // InvalidCastException here.
            var vm = (cPatientSettingsNoPatientSelected)this.DataContext;
            if (vm != null)
            {
                // Each sort request from the grid is forwarded with its sender and column to the
                // view model, which performs the sorting.
                PatientListDataGrid_bak.PerformSortOnColumn += (o, oColumn) => vm.PerformSorting(o, oColumn);
                // The view model reads the grid's current column setup through this delegate and
                // applies a stored setup through the next one.
                vm.GetTableSEtup = () => PatientListDataGrid_bak.GetColumns();
                vm.SetTableSetup = (x) => PatientListDataGrid_bak.SetColumns(x);
            }
        }


        /// <summary>
        /// Gives each column the text of its ePatientListCol member as its name, then marks the
        /// starting sort direction for every column.
        /// </summary>
        private void SetNames() {
            DataGridUtil.SetName(this.PatientIDColumn,       ePatientListCol.PatientID.AsText());
            DataGridUtil.SetName(this.FirstNameColumn,       ePatientListCol.FirstName.AsText());
            DataGridUtil.SetName(this.MiddleNameColumn,      ePatientListCol.MiddleName.AsText());
            DataGridUtil.SetName(this.LastNameColumn,        ePatientListCol.LastName.AsText());
            DataGridUtil.SetName(this.GenderColumn,          ePatientListCol.Gender.AsText());
            DataGridUtil.SetName(this.DateOfBirthColumn,     ePatientListCol.DateOfBirth.AsText());
            DataGridUtil.SetName(this.DiabetesTypeColumn,    ePatientListCol.DiabetesType.AsText());
            DataGridUtil.SetName(this.WeightColumn,          ePatientListCol.Weight.AsText());
            DataGridUtil.SetName(this.HeightColumn,          ePatientListCol.Height.AsText());
            DataGridUtil.SetName(this.EmailAddressColumn,    ePatientListCol.EmailAddress.AsText());
            DataGridUtil.SetName(this.PhoneColumn1,          ePatientListCol.PhoneNumber1.AsText());
            DataGridUtil.SetName(this.PhoneColumn2,          ePatientListCol.PhoneNumber2.AsText());
            DataGridUtil.SetName(this.NameOfPhysicianColumn, ePatientListCol.NameOfPhysician.AsText());
            DataGridUtil.SetName(this.DiabetesTherapyType,   ePatientListCol.DiabetesTherapyType.AsText());
            DataGridUtil.SetName(this.InsulinColumn,         ePatientListCol.Insulin.AsText());
            DataGridUtil.SetName(this.ShortActingInsulinColumn, ePatientListCol.ShortActingInsulin.AsText());
            DataGridUtil.SetName(this.LongActingInsulinColumn,  ePatientListCol.LongActingInsulin.AsText());
            DataGridUtil.SetName(this.NotesColumn,           ePatientListCol.Notes.AsText());
            DataGridUtil.SetName(this.Device1Column,          ePatientListCol.Device1.AsText());
            DataGridUtil.SetName(this.Device2Column,          ePatientListCol.Device2.AsText());
            DataGridUtil.SetName(this.Device3Column,          ePatientListCol.Device3.AsText());
            DataGridUtil.SetName(this.Device4Column,          ePatientListCol.Device4.AsText());
            DataGridUtil.SetName(this.Device5Column,          ePatientListCol.Device5.AsText());

            // Only FirstNameColumn starts as Ascending; all other columns start with no sort
            // direction.
            DataGridUtil.SetMylifeSortDirection(this.PatientIDColumn,       eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.FirstNameColumn,       eMylifeSortDirection.Ascending);
            DataGridUtil.SetMylifeSortDirection(this.MiddleNameColumn,      eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.LastNameColumn,        eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.GenderColumn,          eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.DateOfBirthColumn,     eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.DiabetesTypeColumn,    eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.WeightColumn,          eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.HeightColumn,          eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.EmailAddressColumn,    eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.PhoneColumn1,          eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.PhoneColumn2,          eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.NameOfPhysicianColumn, eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.DiabetesTherapyType,   eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.InsulinColumn,         eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.ShortActingInsulinColumn, eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.LongActingInsulinColumn,  eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.NotesColumn,           eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.Device1Column,         eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.Device2Column,         eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.Device3Column,         eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.Device4Column,         eMylifeSortDirection.None);
            DataGridUtil.SetMylifeSortDirection(this.Device5Column,         eMylifeSortDirection.None);

        }

        /// <summary>
        /// Asks the view model to select the patient. The null-conditional call makes this do
        /// nothing while DataContext is null, but a DataContext of another type throws at the cast.
        /// </summary>
        private void PatientListRow_OnDoubleClickHandler(object sender, MouseButtonEventArgs e)
        {
            var oVm = (cPatientSettingsNoPatientSelected)this.DataContext;
            oVm?.SelectPatientRequest();
        }

        /// <summary>
        /// "recursive method to get the scrollviewer of a parent control"
        /// </summary>
        /// <param name="poElement">parent element that contains the scrollviewer control</param>
        /// <returns>scrollviewer of the control</returns>
        public static ScrollViewer GetScrollViewer(UIElement poElement)
        {
            // A null element, or a child that is not a UIElement (the `as` cast below yields
            // null), ends that branch with no result.
            if (poElement == null)
            {
                return null;
            }

            ScrollViewer lResult = null;
            // This is a depth-first search in child order, and the loop stops as soon as any
            // branch finds a ScrollViewer. The element passed in is never tested itself, only its
            // descendants, and null is returned if none of them is a ScrollViewer.
            for (var lPos = 0; lPos < VisualTreeHelper.GetChildrenCount(poElement) && lResult == null; lPos++)
            {
                if (VisualTreeHelper.GetChild(poElement, lPos) is ScrollViewer child)
                {
                    lResult = child;
                }
                else
                {
                    // The search goes into each non-ScrollViewer child before moving on to the
                    // next sibling.
                    lResult = GetScrollViewer(VisualTreeHelper.GetChild(poElement, lPos) as UIElement);
                }
            }

            return lResult;
        }

        /// <summary>
        /// "when row size ist changed, the current size has to be written to the row"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PatientRow_sizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The row's DataContext must be a cPositionModel<cPatientPresenter>, or the cast
            // throws. The rendered height is stored on that model whenever the row is resized.
            var row = ((cPositionModel<cPatientPresenter>)((DataGridRow)sender).DataContext);
            row.ActualHeight = e.NewSize.Height;
        }

        /// <summary>
        /// "vertical scrollviewer is scrolled"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void datagrid_rightColumn_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The offsets in e are in pixels; dividing by DefaultElementHeight turns them into a
            // row count. For example, 90 / 30 gives 3, and 3 is passed as the offset to both
            // grids.
            var sendedscrollViewer = (ScrollViewer)sender;

            //get the current element height from styles.xaml X
            var defaultRowHeight = (double)Application.Current.FindResource("DefaultElementHeight");

            //get the scrollviewer childs from both datagrids
            var patientListScroll = GetScrollViewer(this.PatientListDataGrid_bak);
            // Both grids must already have a ScrollViewer in their visual trees. A null result
            // from either search makes the scroll calls below throw.
            var rightGridScroll = GetScrollViewer(this.datagrid_rightColumn);

            //calculate the rows offset
            var relativeoffset = e.VerticalOffset / defaultRowHeight;

            // At the very bottom the undivided ScrollableHeight is used instead. For example, with
            // ScrollableHeight 600 and row height 30, 600 is passed rather than 20, and
            // ScrollToVerticalOffset clamps it to the grids' own maximum.
            if (sendedscrollViewer.ScrollableHeight == e.VerticalOffset) { relativeoffset = sendedscrollViewer.ScrollableHeight; }

            //"scroll the datagrids"
            patientListScroll.ScrollToVerticalOffset(relativeoffset);
            // Both grids get the same row offset, so their rows stay lined up.
            rightGridScroll.ScrollToVerticalOffset(relativeoffset);
        }

        /// <summary>
        ///     "mouse wheel scrolled inside PatientListDataGrid "
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PatientListDataGrid_bak_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //get the current element height from styles X
            var defaultRowHeight = (double)Application.Current.FindResource("DefaultElementHeight");
            // Marking the event handled stops the grid from scrolling itself. The scroll is
            // instead routed through scr_verticalscrollviewer.
            e.Handled = true;

            //get the vertical scrollviewer from the right datagrid
            var expectedScrollViewer = this.scr_verticalscrollviewer;

            //"if mousewheel is scrolled down.
            if (e.Delta < 0)
            {
                // Each wheel event moves by exactly one row height, whatever the size of Delta. A
                // negative Delta (wheel down) with offset 60 and row height 30 gives 90.
                expectedScrollViewer.ScrollToVerticalOffset(expectedScrollViewer.VerticalOffset + defaultRowHeight);
            }
            else
            {
                // A zero or positive Delta scrolls up by one row. ScrollToVerticalOffset clamps a
                // result below zero.
                expectedScrollViewer.ScrollToVerticalOffset(expectedScrollViewer.VerticalOffset - defaultRowHeight);
            }
        }

        /// <summary>
        /// "horizontal scrollviewer is scrolled"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void scr_horizontalscrollviewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Horizontal offsets are copied in pixels with no row conversion, and only the patient
            // list grid follows them. A grid with no ScrollViewer makes the next line throw.
            var expectedScrollViewer = GetScrollViewer(this.PatientListDataGrid_bak);
            expectedScrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
        }
    }
}
