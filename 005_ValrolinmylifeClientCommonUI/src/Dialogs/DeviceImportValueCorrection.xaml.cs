/*
 * Code-behind for a window that shows imported device event data in a grid and lets the user
 * accept or reject suggested time corrections. The view model arrives through DataContext. On each
 * change the window gives the model a callback that returns this window, subscribes to the model's
 * header-checkbox event, and sets up a scroll observer that toggles the model's scroll-bar-thumb
 * flag. Grid double-click, sort and scroll events, the header checkbox and the Enter key are
 * forwarded to model methods. A null DataContext detaches the model again.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.CommonUI.Dialogs
{
	/// <summary>
	/// Interaction logic for DeviceImportValueCorrection.xaml
	/// </summary>
	public partial class DeviceImportValueCorrection : Window
	{
		/// <summary>
		/// Raised from the grid's scroll handler. The Rx observer in the DataContext handler finds
		/// this event by its exact name through reflection, so renaming it breaks that subscription
		/// at run time.
		/// </summary>
		public event EventHandler<ScrollChangedEventArgs> OnGridWasScrolledEvent;

		/// <summary>
		/// Cached view model, assigned and cleared in the DataContext handler; the checkbox and key
		/// handlers test it for null before use.
		/// </summary>
		private cDeviceImportValueCorrection moCorrectionVM;

		public DeviceImportValueCorrection()
		{
			aLogger.LogDebug( GetType(), "DeviceImportValueCorrection ( ) " );

			InitializeComponent();
			
			DataContextChanged += this.DeviceImportValueCorrection_DataContextChanged;

			try
			{
				// The owner becomes the application window whose handle equals the thread's active
				// window. No match leaves Owner null. More than one match makes SingleOrDefault
				// throw, which the empty catch swallows, so the window still opens unowned.
				var halWindowHandle = GetActiveWindow();
				var lWindow         = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault( window => new System.Windows.Interop.WindowInteropHelper( window ).Handle == halWindowHandle );

				this.Owner = lWindow;
			}
			catch( Exception )
			{
			}
		}

		private void DeviceImportValueCorrection_DataContextChanged( object sender, DependencyPropertyChangedEventArgs e )
		{
			try
			{
				// The logging is wrapped so that a failure while building the message is logged
				// and does not stop the view model from being attached below.
				aLogger.LogDebug( GetType(), "DeviceImportValueCorrection_DataContextChanged ( object Sender:" + sender.ToString() + ",  DependencyPropertyChangedEventArgs  e, e.Property : " + e.Property.ToString() + ", " + e.OldValue?.ToString()  + " ) " );
			}
			catch( Exception lException )
			{
				aLogger.LogException( this, lException );
			}

			if( DataContext == null )
			{
				if( moCorrectionVM != null )
				{
                    // Detaching: clearing the callback and the event subscription keeps the old
                    // model from reaching this window or calling back into it.
                    moCorrectionVM.GetViewWindow         = null;
                    moCorrectionVM.SuggestedTimeHeaderCheckBoxChangedEvent -= OnSuggestedTimeHeaderCheckBoxChangedEvent;
                }

                this.moCorrectionVM = null;

                return;
			}

			moCorrectionVM = (cDeviceImportValueCorrection) DataContext;

            // Gives the view model a way to reach this window; it is cleared again when the
            // DataContext becomes null.
            moCorrectionVM.GetViewWindow = () =>
            {
                return this;
            };

            UpdateSuggestedTimeHeaderCheckBox();

			moCorrectionVM.SuggestedTimeHeaderCheckBoxChangedEvent += OnSuggestedTimeHeaderCheckBoxChangedEvent;

            //--show scroll bar thumb if grid was scrolled by the user--
            Observable.FromEventPattern<ScrollChangedEventArgs>( this, "OnGridWasScrolledEvent" )
				.Do( data =>
				     {
					     // Each scroll event shows the thumb at once. Throttle then passes an
					     // event on only after 3000 ms with no further scrolling, so a burst of
					     // scrolling that ends at time t hides the thumb at about t + 3 s.
					     moCorrectionVM.IsScrollBarThumbVisible = true;
				     } )
				.DistinctUntilChanged()
				.Throttle( TimeSpan.FromMilliseconds( 3000 ) )
				.ObserveOn( System.Threading.SynchronizationContext.Current )
				.Subscribe( data =>
					    {
						    // ObserveOn uses the context captured during the DataContext change,
						    // which is the UI thread, because Throttle delivers on a timer thread.
						    moCorrectionVM.IsScrollBarThumbVisible = false;
					    } );
        }

        private void OnSuggestedTimeHeaderCheckBoxChangedEvent( object sender
                                                              , EventArgs  eventArgs )
		{
            // Runs whenever the view model raises SuggestedTimeHeaderCheckBoxChangedEvent,
            // repeating the call made once on attach.
            UpdateSuggestedTimeHeaderCheckBox();
        }

        private void UpdateSuggestedTimeHeaderCheckBox()
        {
        }

        private void DeviceImportValueCorrection_OnMouseDown( object           sender
                                                            , MouseButtonEventArgs e )
		{
			if( e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed )
			{
				// DragMove requires the left button to be down, hence the check; it lets the user
				// move the window by dragging its body.
				DragMove();
			}
		}

		private void OnImportEventDataGridScrollChangedEvent( object sender, ScrollChangedEventArgs e )
		{
			// Re-raises the grid's scroll event on this window's own event so the Rx pipeline can
			// observe it.
			OnGridWasScrolledEvent?.Invoke( sender, e );
		}

		/// <summary>
		/// manage selected EventData table entry
		/// </summary>
		private void ImportEventDataGridRow_MouseDoubleClick( object sender, MouseButtonEventArgs e )
		{
			aLogger.LogDebug( this.GetType(), "ImportEventDataGridRow_MouseDoubleClick ( ) " );
			// Only a selected DataGridRow opens the editor; double-clicks elsewhere are ignored.
			if( !( sender is DataGridRow moSelectedEventDataRow ) || !moSelectedEventDataRow.IsSelected )
			{
				return;
			}

			var cManageSuggestedEventDateTimeVM = moCorrectionVM.GetManageSuggestedEventDateTimeVM();
			var loManageSuggestedTimeWindow = new ManageSuggestedEventDateTime
				                              {
					                              DataContext = cManageSuggestedEventDateTimeVM,
					                              Owner       = this
				                              };

			// Both apply and close end the child window, which unblocks ShowDialog below. The
			// initializer makes this window the owner, replacing the owner the child's constructor
			// looked up.
			cManageSuggestedEventDateTimeVM.ApplyChangesAction = () => loManageSuggestedTimeWindow.Close();
			cManageSuggestedEventDateTimeVM.WindowCloseAction  = () => loManageSuggestedTimeWindow.Close();

			loManageSuggestedTimeWindow.ShowDialog();
		}

        private void EventDataOnSorting( object sender, DataGridSortingEventArgs e )
        {
            // Marking the event handled stops the DataGrid's built-in sort, so
            // SortingByDataGridColumn alone decides the row order.
            e.Handled = true;

            moCorrectionVM.SortingByDataGridColumn( e.Column );
        }

        private void ImportEventDataGrid_OnUnloaded( object sender, RoutedEventArgs e )
        {
        }

        private void ImportEventDataGrid_OnLoaded( object sender, RoutedEventArgs e )
        {
        }

		private void SuggestedTimeHeaderCheckBox_OnChecked( object sender, RoutedEventArgs e )
		{
			// With no model attached, the toggle does nothing.
			if( moCorrectionVM == null )
			{
				return;
			}

			moCorrectionVM.UseAllOfSuggestedCorrections();
        }

		private void SuggestedTimeHeaderCheckBox_OnUnchecked( object sender, RoutedEventArgs e )
		{
			if( moCorrectionVM == null )
			{
				return;
			}

			moCorrectionVM.UseNoneOfSuggestedCorrections();
        }

		[DllImport( "user32.dll" )]
		private static extern IntPtr GetActiveWindow();

		private void DeviceImportValueCorrectionWindow_KeyDown( object        sender
		                                                      , KeyEventArgs e )
		{
			// Enter starts the import only when the command reports that it can run, which is the
			// same guard a bound button applies.
			if( e.Key == Key.Enter && moCorrectionVM != null && moCorrectionVM.ImportDataCommand.CanExecute( null ) )
			{
				moCorrectionVM.ImportDataCommand.Execute( null );
			}
		}
	}
}
