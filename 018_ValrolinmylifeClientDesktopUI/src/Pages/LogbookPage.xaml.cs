/*
 * Code-behind of the logbook page that opens the modal event, event-type and CSV export windows
 * and wires their view-model events back to the cLogbookPage DataContext. Event windows open from
 * the add-event toggle, from a SelectedEventDateMessage with a clicked date, hour and control, or
 * from an edit request raised by the ChronologicalView. The add, edit and event-type paths first
 * refuse while cMainWindow reports a running cloud sync. SetPosition places windows beside their
 * trigger in device-independent units.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GalaSoft.MvvmLight.Messaging;
using NodaTime;
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.Controls;
using Valrolin.mylife.Client.CommonUI.Dialogs;
using Valrolin.mylife.Client.CommonUI.Messages;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
using Valrolin.mylife.Client.DesktopUI.Code;
using Valrolin.mylife.Client.DesktopUI.Controls;
using Valrolin.mylife.Client.DesktopUI.DialogWindows;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Point = System.Windows.Point;

namespace Valrolin.mylife.Client.DesktopUI.Pages
{
    /// <summary>
    /// View representation of the logbook tab
    /// </summary>
    public partial class LogbookPage : UserControlViewBase
    {
        /// <summary>
        /// Constructor of the view representation
        /// </summary>
        public LogbookPage()
        {
            this.InitializeComponent();

            // ValrolinCSVExportKeyCombinationPressed is static, so the handler is attached on
            // Loaded and detached on Unloaded. The page therefore reacts to the shortcut only
            // while shown and is not kept referenced by the static event afterwards.
            this.Loaded += (sender, args) => { ApplicationView.ValrolinCSVExportKeyCombinationPressed += ApplicationView_ValrolinCSVExportKeyCombinationPressed; };
            this.Unloaded += (sender, args) => { ApplicationView.ValrolinCSVExportKeyCombinationPressed -= ApplicationView_ValrolinCSVExportKeyCombinationPressed; };
            // This registration is removed in Close_LogbookPage once the hosting window starts
            // closing.
            Messenger.Default.Register<SelectedEventDateMessage>(this, msg => OpenClickedEventBox(msg.Date, msg.HourTime, msg.ItemControl));
        }

        /// <summary>
        /// Places poWindow next to a trigger point. Without poPosition, the reference is
        /// LogBookPlaceHolder's top-left and the right bound is its right edge. With poPosition,
        /// that point is the reference and the bound lies 150 units to its right. A window that
        /// would cross the bound is shifted so its right edge sits 20 units inside it. Top is
        /// always the reference point's Y.
        /// </summary>
        private void SetPosition(Window poWindow, Point poUpperLeftCorner, object poPosition = null)
        {
            Point loDoubleClick;
            if (poPosition == null)
                loDoubleClick = LogBookPlaceHolder.PointToScreen(new Point(0, 0));
            else
                loDoubleClick = (Point)poPosition;

            // PointToScreen yields device pixels, while Window.Left and Top use device-independent
            // units of 1/96 inch. Coordinates are therefore divided by the main window's DPI over
            // 96: at 144 DPI the scale is 1.5, so a screen X of 900 becomes 600.
            var gr = System.Drawing.Graphics.FromHwnd(Process.GetCurrentProcess().MainWindowHandle);

            var dpiXScale = gr.DpiX / 96f;
            var dpiYScale = gr.DpiY / 96f;

            poUpperLeftCorner.X = poUpperLeftCorner.X / dpiXScale;
            poUpperLeftCorner.Y = poUpperLeftCorner.Y;

            loDoubleClick.X = loDoubleClick.X / dpiXScale;
            loDoubleClick.Y = loDoubleClick.Y / dpiYScale;

            if (poPosition == null)
            {
                // Example: a placeholder at X 100 that is 800 wide gives a bound of 900. A
                // 400-wide window at corner X 600 would end at 1000, so Left becomes 900 - 400 -
                // 20 = 480.
                if ((poUpperLeftCorner.X + poWindow.Width) > (loDoubleClick.X + LogBookPlaceHolder.ActualWidth))
                    poWindow.Left = (loDoubleClick.X + LogBookPlaceHolder.ActualWidth) - poWindow.Width - 20;
                else
                    poWindow.Left = poUpperLeftCorner.X;
            }
            else
            {
                // OpenClickedEventBox passes the same point as corner and position, so this branch
                // clamps whenever the window is wider than 150. A 400-wide window at X 300 gets
                // Left 300 + 150 - 400 - 20 = 30.
                if ((poUpperLeftCorner.X + poWindow.Width) > (loDoubleClick.X + 150))
                    poWindow.Left = (loDoubleClick.X + 150) - poWindow.Width - 20;
                else
                    poWindow.Left = poUpperLeftCorner.X;
            }

            poWindow.Top = loDoubleClick.Y;
        }

        /// <summary>
        /// Handles a date click: during a cloud sync it only shows a notice. Otherwise it builds an
        /// add-event window with the clicked date and hour preselected and shows it modally beside
        /// the clicked control.
        /// </summary>
        private void OpenClickedEventBox(LocalDate poLocalDate, int piHourTime, ItemsControl poControl)
        {
            var cMainWindow = Application.Current.MainWindow.DataContext as cMainWindow;
            if (cMainWindow != null && cMainWindow.CloudSyncState == eCloudSyncState.IsSynchronizing)
            {
                // Unchecking the toggle keeps its state in line with no window being open.
                this.btn_addEvent.IsChecked = false;
                var dlg = new MessageDialog(MylifeTranslationDesigner.GetString("Information"),
                    MylifeTranslationDesigner.GetString("Err_SyncIsRunning"), false, TypeOfMessage.Information, null);
                dlg.ShowDialog();
                return;
            }

            var moManageEventWindow = CreateManagePatientEvent((cLogbookPage)this.DataContext, this.btn_addEvent, poLocalDate, piHourTime);
            if (moManageEventWindow != null)
            {
                //prevent the first startposition(because SetPosition overwrites it with Starup start position) !
                moManageEventWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                SetPosition(moManageEventWindow, poControl.PointToScreen(new System.Windows.Point(0, 0)), poControl.PointToScreen(new Point(0, 0)));
                moManageEventWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Runs when the add-event toggle becomes checked. The window is placed at the toggle, and
        /// both the save and cancel handlers uncheck the toggle again.
        /// </summary>
        private void addEvent_checked(object sender, RoutedEventArgs e)
        {
            var cMainWindow = Application.Current.MainWindow.DataContext as cMainWindow;
            if (cMainWindow != null && cMainWindow.CloudSyncState == eCloudSyncState.IsSynchronizing)
            {
                this.btn_addEvent.IsChecked = false;
                var dlg = new MessageDialog(MylifeTranslationDesigner.GetString("Information"),
                    MylifeTranslationDesigner.GetString("Err_SyncIsRunning"), false, TypeOfMessage.Information, null);
                dlg.ShowDialog();
                return;
            }

            var moManageEventWindow = CreateManagePatientEvent((cLogbookPage)DataContext, btn_addEvent);
            if (moManageEventWindow != null)
            {
                SetPosition(moManageEventWindow, this.btn_addEvent.PointToScreen(new System.Windows.Point(0, 0)));
                moManageEventWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Builds a ManagePatientEvent window bounded by the page's DateFrom and DateTo. It
        /// attaches save and cancel handlers that uncheck the given toggle and close the window;
        /// save first passes the view model's Event to SaveNewEvent. Returns null, so nothing is
        /// shown, when the page supplies no add-event view model.
        /// </summary>
        private ManagePatientEvent CreateManagePatientEvent(cLogbookPage poLogbookPage, MylifeToggleButton poMylifeToggleButton, object poDate = null, int piHour = -1)
        {
            var loLogbookPage = (cLogbookPage)this.DataContext;
            var moManageEventWindow = new ManagePatientEvent(loLogbookPage.DateControl.DateFrom.Value, loLogbookPage.DateControl.DateTo.Value);
            var loVIewModel = poLogbookPage;
            var loEventViewModel = loVIewModel.GetAddEventWindowViewModel();
            if (loEventViewModel != null)
            {
                loEventViewModel.SaveEventEvent += (poSender, poEvent) =>
                {
                    var cManagePatientEvent = (cManagePatientEvent)moManageEventWindow.DataContext;

                    if (cManagePatientEvent != null)
                    {
                        poMylifeToggleButton.IsChecked = false;
                        loVIewModel.SaveNewEvent(cManagePatientEvent.Event);
                        moManageEventWindow.Close();
                    }
                };
                loEventViewModel.CancelEvent += (loSEnder, loArgs) =>
                {
                    var loViewModel = (cManagePatientEvent)moManageEventWindow.DataContext;
                    poMylifeToggleButton.IsChecked = false;
                    moManageEventWindow.Close();
                };

                // An hour of -1 is the default for "no preselection", so date and hour are
                // prefilled only when both were supplied, as OpenClickedEventBox does.
                if (poDate != null && piHour != -1)
                {
                    var loDate = (LocalDate)poDate;
                    loEventViewModel.PreselectDateAndTimeFields(loDate, piHour);
                }

                // The save handler reads this DataContext back from the window when it fires.
                moManageEventWindow.DataContext = loEventViewModel;

                return moManageEventWindow;
            }

            return null;
        }

        private void ChronologicalView_Loaded(object sender, RoutedEventArgs e)
        {
            var loChronological = (ChronologicalView)sender;

            // Loaded can fire more than once for the same control, so each handler is removed
            // before being added, which keeps at most one subscription from here.
            loChronological.EventManipulatedEvent -= LoChronological_EventManipulatedEvent;
            loChronological.EventManipulatedEvent += LoChronological_EventManipulatedEvent;
            loChronological.EditEventEvent -= LoChronological_EditEventEvent;
            loChronological.EditEventEvent += LoChronological_EditEventEvent;

            // Hooking the hosting window's Closing is what removes the messenger registration made
            // in the constructor.
            Window.GetWindow(this).Closing -= Close_LogbookPage;
            Window.GetWindow(this).Closing += Close_LogbookPage;
        }

        /// <summary>
        /// The manipulated event is passed as both the new and the original value to UpdateEvent.
        /// </summary>
        private void LoChronological_EventManipulatedEvent(object poSender, cEvent poEvent)
        {
            (this.DataContext as cLogbookPage).UpdateEvent(poEvent, poEvent);
        }

        /// <summary>
        /// Opens an edit window for the event behind poEventPresenter. Saving passes the edited
        /// event together with the presenter's original Event to UpdateEvent. No window opens when
        /// the page yields no edit view model.
        /// </summary>
        private void LoChronological_EditEventEvent(object poSender, cEventPresenter poEventPresenter)
        {
            var cMainWindow = Application.Current.MainWindow.DataContext as cMainWindow;
            if (cMainWindow != null && cMainWindow.CloudSyncState == eCloudSyncState.IsSynchronizing)
            {
                this.btn_addEvent.IsChecked = false;
                var dlg = new MessageDialog(MylifeTranslationDesigner.GetString("Information"),
                    MylifeTranslationDesigner.GetString("Err_SyncIsRunning"), false, TypeOfMessage.None, Application.Current.MainWindow);
                dlg.ShowDialog();
                return;
            }

            var loVIewModel = (cLogbookPage)this.DataContext;
            var loEventViewModel = loVIewModel?.GetEditEventWindowViewModel(poEventPresenter.Event);

            if (loEventViewModel != null)
            {
                var moManageEventWindow = new ManagePatientEvent();

                moManageEventWindow.DataContext = loEventViewModel;
                SetPosition(moManageEventWindow, this.btn_addEvent.PointToScreen(new System.Windows.Point(0, 0)));

                loEventViewModel.SaveEventEvent += (poEventViewModel, poEvent) =>
                {
                    loVIewModel.UpdateEvent(poEvent, poEventPresenter.Event);
                    moManageEventWindow.Close();
                };

                loEventViewModel.CancelEvent += (closedWindow, closedArgs) =>
                {
                    btn_addEvent.IsChecked = false;
                    moManageEventWindow.Close();
                };

                moManageEventWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the event type list at the event-types toggle. The view model's close request
        /// closes the window and unchecks the toggle.
        /// </summary>
        private void patientEventTypes_checked(object poSender, RoutedEventArgs poEventArgs)
        {
            var cMainWindow = Application.Current.MainWindow.DataContext as cMainWindow;
            if (cMainWindow != null && cMainWindow.CloudSyncState == eCloudSyncState.IsSynchronizing)
            {
                this.btn_patientEventTypes.IsChecked = false;
                var dlg = new MessageDialog(MylifeTranslationDesigner.GetString("Information"),
                    MylifeTranslationDesigner.GetString("Err_SyncIsRunning"), false, TypeOfMessage.None, Application.Current.MainWindow);
                dlg.ShowDialog();
                return;
            }

            var moManageEventWindow = new PatientEventTypesList();

            var loEventTypesViewModel = ((cLogbookPage)this.DataContext).GetPatientEventTypesViewModel();
            moManageEventWindow.DataContext = loEventTypesViewModel;
            SetPosition(moManageEventWindow, this.btn_patientEventTypes.PointToScreen(new System.Windows.Point(0, 0)));

            loEventTypesViewModel.CloseWindowRequestEvent += (loSEnder, loArgs) =>
            {
                moManageEventWindow.Close();
                btn_patientEventTypes.IsChecked = false;
            };

            moManageEventWindow.ShowDialog();
        }


        /// <summary>
        /// Runs on the global CSV shortcut. A dialog result of null or false does nothing. Only
        /// true runs the anonymous export with the returned file name and includePatientSN flag,
        /// then reports completion with the file name formatted into the translated message.
        /// </summary>
        private void ApplicationView_ValrolinCSVExportKeyCombinationPressed()
        {
            var loDialog = new cMessageService();
            string fileName;
            bool includePatientSN;

            var loChecked = (this.DataContext as cLogbookPage);
            var dialogResult = loDialog.DisplayCSVExportDialog(out fileName, out includePatientSN);
            if (dialogResult.HasValue && dialogResult.Value)
            {
                loChecked.RunAnonymousCSVExport(fileName, includePatientSN);
                loDialog.DisplayMessage(MylifeTranslationDesigner.GetString("Information"), string.Format(MylifeTranslationDesigner.GetString("CSVDataExportDataExportCompleted"), fileName), TypeOfMessage.Information, false);
            }
        }

        /// <summary>
        /// Unregister removes every SelectedEventDateMessage handler this page registered, so date
        /// clicks stop opening windows once the hosting window closes.
        /// </summary>
        private void Close_LogbookPage(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Messenger.Default.Unregister<SelectedEventDateMessage>(this);
        }
    }
}
