/*
 * Code-behind for a draggable dialog about a device assigned to another patient. On each
 * DataContext change it casts the new value to its view model and gives that model a callback that
 * returns this window. On a null DataContext it first clears the callback from the previous model.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

namespace Valrolin.mylife.Client.CommonUI.Dialogs
{
	/// <summary>
	/// Interaction logic for DeviceMappedToAnotherPatient.xaml
	/// </summary>
	public partial class DeviceMappedToAnotherPatient : Window
	{
		ViewModels.Windows.cDeviceMappedToAnotherPatient moDeviceMappedToAnotherPatient;

		public DeviceMappedToAnotherPatient()
		{
			InitializeComponent();

			DataContextChanged += OnDataContextChanged;
			try
			{
				var halWindowHandle = GetActiveWindow();
				// The application window matching the thread's active handle becomes Owner. No
				// match leaves it null, and the exception from a multiple match is swallowed.
				var lWindow         = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault( window => new System.Windows.Interop.WindowInteropHelper( window ).Handle == halWindowHandle );

				this.Owner = lWindow;
			}
			catch( Exception )
			{
			}
		}

		private void OnDataContextChanged( object                           sender
		                                 , DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs )
		{
			if( DataContext == null )
			{
				// Detaches the previous model so it no longer reaches this window.
				if( moDeviceMappedToAnotherPatient != null )
				{
					moDeviceMappedToAnotherPatient.GetViewWindow = null;
				}

				moDeviceMappedToAnotherPatient = null;
			}

			// This line is also reached after the null branch; casting null yields null and the
			// check below returns, so nothing is attached. A non-null DataContext of another type
			// throws InvalidCastException here.
			moDeviceMappedToAnotherPatient = (ViewModels.Windows.cDeviceMappedToAnotherPatient) DataContext;
			if( moDeviceMappedToAnotherPatient == null )
			{
				return;
			}

			moDeviceMappedToAnotherPatient.GetViewWindow = () =>
			                                               {
				                                               return this;
			                                               };
		}

		private void DeviceMappedToAnotherPatient_OnMouseDown( object           sender
		                                                     , MouseButtonEventArgs e )
		{
			// DragMove needs the left button held, so only a left press starts it.
			if( e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed )
			{
				DragMove();
			}
		}

		[DllImport( "user32.dll" )]
		private static extern IntPtr GetActiveWindow();
    }
}
