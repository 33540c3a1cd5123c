/*
 * Lets the user pick a device to import from, either an insulin pump found by Bluetooth discovery
 * or a blood glucose meter, then closes and passes the choice to the import service. Checked
 * handlers on the radio buttons switch which list is shown and move a notched divider line under
 * the chosen option. Whether the pump list is visible drives discovery: becoming visible enqueues
 * a start, while becoming hidden or closing the window enqueues a stop. A nested listener collects
 * found pumps from messenger messages into the list's items source. Start and stop calls are
 * chained onto one static task so they run in order, and import waits for that chain before
 * reading out a device.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using GalaSoft.MvvmLight.Messaging;
using Valrolin.mylife.Client.DeviceImport.Models.Messages;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Logging;
using static Valrolin.mylife.Core.Common.Tools.cMisc;

namespace Valrolin.mylife.Client.CommonUI.Dialogs
{
    /// <summary>
    /// Interaction logic for DeviceImportDialog.xaml
    /// </summary>
    public partial class DeviceImportDialog : Window
    {
        /// <summary>
        /// Lists the meters, starts and stops pump discovery, and reads out the chosen device.
        /// </summary>
        private iUIDeviceImportService moUIDeviceImportService;
        private readonly iMessageService moMessageService;

        /// <summary>
        /// Created on start and disposed and nulled on stop, always under lock(this); when null,
        /// the next start builds a new listener with an empty list.
        /// </summary>
        private cQuarovoPumpDiscoveryListener moQuarovoPumpDiscoveryListener;

        /// <summary>
        /// Kept so StopDiscoveryAnimation can halt the running spin; it is replaced on each start.
        /// </summary>
        private Storyboard moStoryBoard;

        // some kind of synchronization, so we do not get to many issues...
        // Task cannot be stored in readonly variables because of async/await constructs.
        private static Task moQueuedTask = CompletedTask;

        public DeviceImportDialog(iUIDeviceImportService poUIDeviceImportService, iMessageService poMessageService)
        {
            InitializeComponent();
            PathArrowLeft();

            // Owner must be set for CenterOwner to place the dialog over the main window.
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            moUIDeviceImportService = poUIDeviceImportService;
            moMessageService = poMessageService;
            // Checking these runs InsulinPumpChecked and QuarovoPumpChecked, which draw the arrows
            // and show the pump list.
            rdbInsulinPump.IsChecked = true;
            rbQuarovoPump.IsChecked = true;
            // Subscribed after the initial checks, so discovery starts when the pump list really
            // becomes visible (for example when the window is shown) and stops when it is hidden.
            YpsopumpSelection.IsVisibleChanged += YpsopumpSelection_IsVisibleChanged;
        }


        #region Path Arrows

        /// <summary>
        /// Builds a 1 px line at y=3 from x=0 to x=380 with a V notch dipping to y=8 at x=32 (26 to
        /// 38), pointing at the left option. If the resource is not a SolidColorBrush, the `as`
        /// cast leaves the stroke null.
        /// </summary>
        public Path PathArrowLeft()
        {
            var path = new PathGeometry();
            path.FillRule = FillRule.Nonzero;

            var figure = new PathFigure();
            figure.StartPoint = new Point(0, 3);
            figure.IsClosed = false;
            path.Figures.Add(figure);

            var polyline = new PolyLineSegment();
            var pointsCollection = new PointCollection();
            pointsCollection.Add(new Point(26, 3));
            pointsCollection.Add(new Point(32, 8)); // point where the arrow is shown 
            pointsCollection.Add(new Point(38, 3));
            pointsCollection.Add(new Point(380, 3));
            polyline.Points = pointsCollection;
            figure.Segments.Add(polyline);

            return new Path()
            {
                Stretch = Stretch.None,
                Stroke = Application.Current.FindResource("DataGridHeaderForeground") as SolidColorBrush,
                StrokeThickness = 1,
                Data = path
            };
        }

        /// <summary>
        /// Same line as PathArrowLeft, but the notch sits at x=206 (200 to 212), under the right
        /// option.
        /// </summary>
        public Path PathArrowRight()
        {
            var path = new PathGeometry();
            path.FillRule = FillRule.Nonzero;

            var figure = new PathFigure();
            figure.StartPoint = new Point(0, 3);
            figure.IsClosed = false;
            path.Figures.Add(figure);

            var polyline = new PolyLineSegment();
            var pointsCollection = new PointCollection();
            pointsCollection.Add(new Point(200, 3));
            pointsCollection.Add(new Point(206, 8)); // point where the arrow is shown 
            pointsCollection.Add(new Point(212, 3));
            pointsCollection.Add(new Point(380, 3));
            polyline.Points = pointsCollection;
            figure.Segments.Add(polyline);

            return new Path()
            {
                Stretch = Stretch.None,
                Stroke = Application.Current.FindResource("DataGridHeaderForeground") as SolidColorBrush,
                StrokeThickness = 1,
                Data = path
            };
        }

        #endregion

        private void btnClose_Clicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging with the left button moves the window.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void InsulinPumpChecked(object sender, RoutedEventArgs e)
        {
            // Checked can fire while the XAML is still loading, before FirstDividor exists; this
            // guard skips that call.
            if (FirstDividor == null)
            {
                return;
            }
            FirstDividor.Child = PathArrowLeft();

            BGMeterSelection.Visibility = Visibility.Collapsed;
            PumpSelectionGrid.Visibility = Visibility.Visible;
            ThrobberImage.Visibility = Visibility.Visible;
        }

        private async void BGMeterChecked(object sender, RoutedEventArgs e)
        {
            if (FirstDividor == null)
            {
                return;
            }
            FirstDividor.Child = PathArrowRight();

            PumpSelectionGrid.Visibility = Visibility.Collapsed;
            BGMeterSelection.Visibility = Visibility.Visible;
            ThrobberImage.Visibility = Visibility.Collapsed;
            // The meter list is fetched from the service again each time this option is checked.
            BGMeterSelection.ItemsSource = await moUIDeviceImportService.GetAllBGMeter();
        }

        private void QuarovoPumpChecked(object sender, RoutedEventArgs e)
        {
            PumpSelectionDividor.Child = PathArrowLeft();
            // Makes the pump list visible whenever this option is checked.
            YpsopumpSelection.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Closing the window runs OnClosing, which enqueues a discovery stop; awaiting
        /// moQueuedTask afterwards makes sure that stop has finished before any read-out begins.
        /// </summary>
        private async void btnImport_Clicked(object sender, RoutedEventArgs e)
        {

            if (rdbInsulinPump.IsChecked == true)
            {
                if (rbQuarovoPump.IsChecked == true)
                {
                    if (YpsopumpSelection.SelectedItem == null)
                    {
                        // With no pump selected, the click does nothing and the dialog stays open.
                        return;
                    }

                    Close();
                    await moQueuedTask;
                    await moUIDeviceImportService.ReadOutQuarovoPump((cQuarovoPumpModel) YpsopumpSelection.SelectedItem, true);
                }
            }
            else if (rdbBGM.IsChecked == true)
            {

                if (BGMeterSelection.SelectedItem is cBGDeviceModel loSelectedBGM)
                {
                    if (loSelectedBGM.IsPortSelectionNeeded)
                    {
                        var loPortSelection = new SerialPortSelection();
                        // ShowDialog returns bool?, so both false and null count as cancel; the
                        // dialog still closes and waits for the queue.
                        if (loPortSelection.ShowDialog() != true)
                        {
                            // cancel pressed
                            Close();
                            await moQueuedTask;
                            return;
                        }

                        // The chosen port is written into the meter model before the read-out uses
                        // it.
                        loSelectedBGM.PortNumber = loPortSelection.SelectedPort.PortNo;
                    }

                    Close();
                    await moQueuedTask;
                    await moUIDeviceImportService.ReadOutBGMeter(loSelectedBGM);
                }
            }
        }

        protected override void OnClosing(CancelEventArgs poArgs)
        {
            // The handler is removed so visibility changes during closing enqueue nothing more;
            // the stop is enqueued directly instead.
            YpsopumpSelection.IsVisibleChanged -= YpsopumpSelection_IsVisibleChanged;
            EnqueueStopDiscovery();
            base.OnClosing(poArgs);
        }

        /// <summary>
        /// Resets the dialog to the pump option; awaiting an already completed task means this
        /// finishes synchronously.
        /// </summary>
        public async Task Init()
        {
            SetQuarovoPumpSelection();
            await CompletedTask;
        }

        private void YpsopumpSelection_IsVisibleChanged(object poSender, DependencyPropertyChangedEventArgs poArgs)
        {
            // NewValue arrives boxed; anything that is not true counts as hidden and enqueues a
            // stop.
            if (poArgs.NewValue is bool && (bool) poArgs.NewValue)
            {
                EnqueueStartDiscovery();
            }
            else
            {
                EnqueueStopDiscovery();
            }
        }

        /// <summary>
        /// The spinner starts at once. An existing listener is reused, so repeated starts do not
        /// register twice with the messenger. The list is bound to the listener's collection, and
        /// the service start runs only after all earlier queued work.
        /// </summary>
        private void EnqueueStartDiscovery()
        {
            StartDiscoveryAnimation();

            lock (this)
            {
                moQuarovoPumpDiscoveryListener = moQuarovoPumpDiscoveryListener ??
                                              new cQuarovoPumpDiscoveryListener();

                YpsopumpSelection.ItemsSource = moQuarovoPumpDiscoveryListener.DisoveredQuarovoPumps;
            }

            // ContinueWith with default options runs even if the earlier task faulted, so one
            // failed call does not block later starts or stops.
            moQueuedTask = moQueuedTask.ContinueWith(t =>
            {
                aLogger.LogDebug(this, "YpsopumpSelection_IsVisibleChanged: starting discovery ");
                if (!moUIDeviceImportService.StartQuarovoPumpDiscovery())
                {
                    // noBlueToothDialog
                    Application.Current.Dispatcher.Invoke(() => { ThrobberImage.Visibility = Visibility.Hidden; });
                    moMessageService.NoBlueToothConnectionDialog();
                }
            });
        }

        /// <summary>
        /// One full turn (0 to 360 degrees) every 3 seconds, repeated forever, which is 120 degrees
        /// per second. The property path needs ThrobberImage's RenderTransform to be a
        /// RotateTransform.
        /// </summary>
        private void StartDiscoveryAnimation()
        {
            Application.Current.Dispatcher.Invoke(() => { ThrobberImage.Visibility = Visibility.Visible; });

            moStoryBoard = new Storyboard();
            moStoryBoard.Duration = new Duration(TimeSpan.FromSeconds(3));
            moStoryBoard.RepeatBehavior = RepeatBehavior.Forever;
            moStoryBoard.AutoReverse = false;

            var loRotation = new DoubleAnimation()
            {
                From = 0,
                To = 360,
                Duration = moStoryBoard.Duration
            };
            Storyboard.SetTarget(loRotation, ThrobberImage);
            Storyboard.SetTargetProperty(loRotation, new PropertyPath("(UIElement.RenderTransform).(RotateTransform.Angle)"));
            moStoryBoard.Children.Add(loRotation);
            moStoryBoard.Begin();
        }

        /// <summary>
        /// The service stop is queued behind earlier starts. The listener is disposed at once, so
        /// no more pumps are added even before the stop runs. Clearing the field means the next
        /// start begins with an empty list.
        /// </summary>
        private void EnqueueStopDiscovery()
        {
            aLogger.LogDebug(this, "DeviceImportDialog.xaml.cs getting invisible ");
            moQueuedTask = moQueuedTask.ContinueWith(t =>
            {
                aLogger.LogDebug(this, "YpsopumpSelection_IsVisibleChanged: stopping discovery ");
                moUIDeviceImportService.StopQuarovoPumpDiscovery();
            });

            lock (this)
            {
                aLogger.LogDebug(this, $"moQuarovoPumpDiscoveryListener null? {moQuarovoPumpDiscoveryListener == null}");
                moQuarovoPumpDiscoveryListener?.Dispose();
                moQuarovoPumpDiscoveryListener = null;
                StopDiscoveryAnimation();
            }
        }

        private void StopDiscoveryAnimation()
        {
            // The null check covers a stop that arrives before any start has built a storyboard.
            moStoryBoard?.Stop();
        }

        /// <summary>
        /// Switches the dialog to the meter option and loads the meter list.
        /// </summary>
        public async Task Init(cBGDeviceModel poBGMeterToImport)
        {
            SetBGMeterSelection();
            BGMeterSelection.ItemsSource = await moUIDeviceImportService.GetAllBGMeter();
        }

        /// <summary>
        /// The handlers are detached so that setting IsChecked below does not run them; the state
        /// is set directly and the handlers are then reattached.
        /// </summary>
        private void SetQuarovoPumpSelection()
        {
            // remove event handlers while reset
            rdbInsulinPump.Checked -= InsulinPumpChecked;
            rbQuarovoPump.Checked -= QuarovoPumpChecked;
            rdbBGM.Checked -= BGMeterChecked;

            rdbInsulinPump.IsChecked = true;
            rbQuarovoPump.IsChecked = true;
            FirstDividor.Child = PathArrowLeft();
            PumpSelectionDividor.Child = PathArrowLeft();
            BGMeterSelection.Visibility = Visibility.Collapsed;
            YpsopumpSelection.Visibility = Visibility.Visible;
            PumpSelectionGrid.Visibility = Visibility.Visible;

            //add event handlers
            rdbInsulinPump.Checked += InsulinPumpChecked;
            rbQuarovoPump.Checked += QuarovoPumpChecked;
            rdbBGM.Checked += BGMeterChecked;
        }

        private void SetBGMeterSelection()
        {
            // remove eventhandlers while reset
            rdbInsulinPump.Checked -= InsulinPumpChecked;
            rbQuarovoPump.Checked -= QuarovoPumpChecked;
            rdbBGM.Checked -= BGMeterChecked;

            rdbBGM.IsChecked = true;
            FirstDividor.Child = PathArrowRight();
            // Collapsing the pump list raises IsVisibleChanged, which enqueues a discovery stop if
            // the list was visible.
            YpsopumpSelection.Visibility = Visibility.Collapsed;
            PumpSelectionGrid.Visibility = Visibility.Collapsed;
            BGMeterSelection.Visibility = Visibility.Visible;

            //add event handlers
            rdbInsulinPump.Checked += InsulinPumpChecked;
            rbQuarovoPump.Checked += QuarovoPumpChecked;
            rdbBGM.Checked += BGMeterChecked;
        }

        /// <summary>
        /// Registers with the default messenger when constructed and adds one entry for every
        /// discovery message, with no check for repeats; Dispose unregisters it.
        /// </summary>
        private class cQuarovoPumpDiscoveryListener : IDisposable
        {
            public ObservableCollection<cQuarovoPumpModel> DisoveredQuarovoPumps { get; }

            public cQuarovoPumpDiscoveryListener()
            {
                DisoveredQuarovoPumps = new ObservableCollection<cQuarovoPumpModel>();

                aLogger.LogDebug(this, "registering  cQuarovoPumpDiscoveryMessage in cQuarovoPumpDiscoveryListener.ctor ");
                Messenger.Default.Register<cQuarovoPumpDiscoveryMessage>(this, OnPumpFound);
            }

            /// <summary>
            /// Messages may arrive on any thread, so the add is queued on the UI dispatcher, which
            /// owns the bound collection.
            /// </summary>
            private async void OnPumpFound(cQuarovoPumpDiscoveryMessage poDiscoveryMessage)
            {
                aLogger.LogDebug(this, $"found pump {poDiscoveryMessage.DeviceSerialNumber}");
                Action loAction = () =>
                {
                    DisoveredQuarovoPumps.Add(new cQuarovoPumpModel(poDiscoveryMessage.DeviceSerialNumber,
                        poDiscoveryMessage.DeviceMacAddress));
                };
                await Application.Current.Dispatcher.BeginInvoke(loAction);
            }

            #region IDisposable Support

            /// <summary>
            /// Makes Dispose run its unregister only once, however many times it is called.
            /// </summary>
            private bool mbDisposedValue = false; // To detect redundant calls

            /// <summary>
            /// Both paths, Dispose() and the finalizer, unregister from the messenger; pbDisposing
            /// only appears in the log.
            /// </summary>
            protected virtual void Dispose(bool pbDisposing)
            {
                aLogger.LogDebug(this, $"cQuarovoPumpDiscoveryListener.Dispose({pbDisposing}) started");
                if (!mbDisposedValue)
                {
                    aLogger.LogDebug(this,
                        "unregistering  cQuarovoPumpDiscoveryMessage in cQuarovoPumpDiscoveryListener.Dispose(bool) ");
                    Messenger.Default.Unregister<cQuarovoPumpDiscoveryMessage>(this);

                    mbDisposedValue = true;
                }
            }
            
            #region IDisposable Support

            // This code added to correctly implement the disposable pattern.

            /// <inheritdoc />
            ~cQuarovoPumpDiscoveryListener()
            {
                Dispose(false);
            }

            /// <inheritdoc />
            public void Dispose()
            {
                Dispose(true);
            }

            #endregion
            #endregion
        }
    }
}
