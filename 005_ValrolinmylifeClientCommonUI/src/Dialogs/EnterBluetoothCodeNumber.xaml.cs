/*
 * Code-behind for a dialog where the user types a numeric Bluetooth code. Typed input is filtered
 * to digits, the code box gets focus once the window loads, and Return runs the view model's send
 * command when it can execute. The window is owned by the application window that has the active
 * handle and centres on it. If the lookup throws, it centres on the screen instead.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;

namespace Valrolin.mylife.Client.CommonUI.Dialogs
{
	/// <summary>
	/// Interaction logic for EnterBluetoothCodeNumber.xaml
	/// </summary>
	public partial class EnterBluetoothCodeNumber : Window
	{
		/// <summary>
		/// Matches any run of non-digit characters; it is used to reject typed input that contains
		/// one.
		/// </summary>
		readonly Regex moRegex = new Regex( "[^0-9]+" );

		///----------------------------------------------------------------------
		public EnterBluetoothCodeNumber()
		{
			InitializeComponent();

			// Focus is set on Loaded, when the text box belongs to a shown window, so the user can
			// type the code immediately.
			Loaded += (sender, args) => tbBluetoothCodeNumber.Focus();

			try
			{
				var halWindowHandle = GetActiveWindow();
				var lWindow         = Application.Current.Windows.OfType<Window>().SingleOrDefault( window => new System.Windows.Interop.WindowInteropHelper( window ).Handle == halWindowHandle );

				this.Owner = lWindow;
				this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
			catch( Exception )
			{
				// Reached when SingleOrDefault finds more than one window with the active handle
				// or setting Owner fails; the dialog then centres on the screen.
				this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}
		}

		///----------------------------------------------------------------------
		void NumberValidationTextBox( object poSender, TextCompositionEventArgs poEventArgs )
		{
			// Setting Handled drops the input. For example, "7" does not match and is accepted,
			// while "a" or "7a" matches and is rejected.
			poEventArgs.Handled = this.moRegex.IsMatch( poEventArgs.Text );
		}

		///----------------------------------------------------------------------
		private void Window_KeyDown( object sender, KeyEventArgs e )
		{
			if (e.Key != Key.Return)
			{
				return;
			}

            // The as-cast yields null for any other DataContext type, and Return is then ignored.
            cEnterBluetoothCodeNumber lcEnterBluetoothCodeNumber = this.DataContext as cEnterBluetoothCodeNumber;

            if ((lcEnterBluetoothCodeNumber != null) && lcEnterBluetoothCodeNumber.SendCodeNumberCommand.CanExecute(null))
			{
                lcEnterBluetoothCodeNumber.SendCodeNumberCommand.Execute(null);
			}
		}

		///----------------------------------------------------------------------
		private void btnOk_Clicked( object sender, RoutedEventArgs e )
		{
		}

		///----------------------------------------------------------------------
		private void btnClose_Clicked( object sender, RoutedEventArgs e )
		{
		}

		///----------------------------------------------------------------------
		[DllImport( "user32.dll" )]
		private static extern IntPtr GetActiveWindow();
    }
}
