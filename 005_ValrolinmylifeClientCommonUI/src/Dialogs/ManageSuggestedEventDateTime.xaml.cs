/*
 * Code-behind for a draggable date-and-time dialog that sets its owner to the application window
 * holding the active handle and lets the user move it with the left mouse button.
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
	/// Interaction logic for manageSuggestedEventDateTime.xaml
	/// </summary>
	public partial class ManageSuggestedEventDateTime : Window
	{
		public ManageSuggestedEventDateTime()
		{
			InitializeComponent();

			try
			{
				var halWindowHandle = GetActiveWindow();
				// A caller's object initializer that sets Owner, as the import correction window
				// does, runs after this constructor and replaces the owner found here.
				var lWindow         = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault( window => new System.Windows.Interop.WindowInteropHelper( window ).Handle == halWindowHandle );

				this.Owner = lWindow;
			}
			catch( Exception )
			{
			}
		}

		private void DeviceNotMapped_OnMouseDown( object           sender
		                                        , MouseButtonEventArgs e )
		{
			// DragMove requires a held left button, hence the check.
			if( e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed )
			{
				DragMove();
			}
		}

		[DllImport( "user32.dll" )]
		private static extern IntPtr GetActiveWindow();
	}
}
