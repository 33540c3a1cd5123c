/*
 * Code-behind for a draggable dialog shown for a device that is not mapped. It caches its view
 * model from DataContext. The close button closes the dialog only after the view model confirms
 * cancelling, while the assign-pump button closes it unconditionally.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;

namespace Valrolin.mylife.Client.CommonUI.Dialogs
{
	/// <summary>
	/// Interaction logic for DeviceNotMapped.xaml
	/// </summary>
	public partial class DeviceNotMapped : Window
	{
		private cDeviceNotMapped moDeviceNotMappedVM;

		public DeviceNotMapped()
		{
			InitializeComponent();
			DataContextChanged += this.DeviceNotMapped_DataContextChanged;

			try
			{
				var halWindowHandle = GetActiveWindow();
				// Owner becomes the application window that has the active handle; lookup failures
				// are ignored and the dialog stays unowned.
				var lWindow         = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault( window => new System.Windows.Interop.WindowInteropHelper( window ).Handle == halWindowHandle );

				this.Owner = lWindow;
			}
			catch( Exception )
			{
			}
		}

		private void DeviceNotMapped_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (DataContext == null)
			{
				moDeviceNotMappedVM = null;
			}

			// This also runs after the null branch and stores null again; a non-null DataContext
			// that is not a cDeviceNotMapped throws here.
			moDeviceNotMappedVM = (cDeviceNotMapped) DataContext;
		}

		private void DeviceNotMapped_OnMouseDown( object sender, MouseButtonEventArgs e )
		{
			if( e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed )
			{
				DragMove();
			}
		}

		[DllImport( "user32.dll" )]
		private static extern IntPtr GetActiveWindow();

		private void btnClose_Clicked( object sender, RoutedEventArgs e )
		{
			// Reads DataContext directly instead of the cached field; the window stays open when
			// DoYouWantToCancel returns false.
			if( ( (cDeviceNotMapped) DataContext ).DoYouWantToCancel() )
			{
				Close();
			}
		}

		private void btnAssignPump_Clicked( object sender, RoutedEventArgs e )
		{
			// Closes without consulting the view model.
			Close();
		}
	}
}
