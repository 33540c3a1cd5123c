/*
 * Message dialog built entirely from constructor arguments. It creates its own cMessageDialog view
 * model and picks an owner. Through DialogResult it returns true from OK or Return and false from
 * the close button. ShowWhenMainWIndowInForeGroundAsync lets callers without an owner wait until
 * the main window is active before the dialog is shown modally.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
using Valrolin.mylife.Client.Services;

namespace Valrolin.mylife.Client.CommonUI.Dialogs
{
	public partial class MessageDialog : Window
	{
		public MessageDialog( string        ptHeader
		                    , string        ptContent
		                    , bool          pbCancelIsVisible
		                    , TypeOfMessage peTypeOfMessage
		                    , Window        poOwner = null
		                    , string        ptPositivBtn = null
		                    , string        ptNegativBtn = null )
		{
			this.Title = ptHeader;
			// The view model is assigned before InitializeComponent so that XAML bindings resolve
			// against it as soon as the elements are created.
			DataContext = this.GetViewmodel( ptHeader, ptContent, pbCancelIsVisible, peTypeOfMessage, ptPositivBtn, ptNegativBtn );
			InitializeComponent();

			try
			{
				var halWindowHandle = GetActiveWindow();
				// Owner defaults to the application's main window when the caller passes none. If
				// setting it throws, the catch centres the dialog on the screen instead.
				if( poOwner == null )
				{
					Owner = Application.Current.MainWindow;
				}
				else
				{
					Owner = poOwner;
				}

				this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
			catch( Exception )
			{
				this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}
		}

		private cMessageDialog GetViewmodel( string        ptHeader
		                                   , string        ptContent
		                                   , bool          pbCancelIsVisible
		                                   , TypeOfMessage peTypeOfMessage
		                                   , string        ptPositivBtn
		                                   , string        ptNegativBtn )
		{
			return new cMessageDialog( ptHeader, ptContent, pbCancelIsVisible, peTypeOfMessage, ptPositivBtn, ptNegativBtn );
		}

		private void btnClose_Clicked( object sender, RoutedEventArgs e )
		{
			// DialogResult can only be set when the window was opened with ShowDialog.
			DialogResult = false;
			Close();
		}

		private void btnOk_Clicked( object           sender, RoutedEventArgs e )
		{
			DialogResult = true;
			Close();
		}

		private void Window_KeyDown( object        sender
		                           , KeyEventArgs e )
		{
			if( e.Key == Key.Return )
			{
				// Return acts as the OK button; that handler uses neither argument, so nulls are
				// passed.
				btnOk_Clicked( null, null );
			}
		}

		private void SelectDeviceTypeForDataImport_OnMouseDown( object sender, MouseButtonEventArgs e )
		{
			if( e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed )
			{
				DragMove();
			}
		}

		[DllImport( "user32.dll" )]
		private static extern IntPtr GetActiveWindow();

		/// <summary>
		/// wait till the main window is in activ (foredground)
		/// </summary>
		public async Task<bool?> ShowWhenMainWIndowInForeGroundAsync()
		{
			// Start time for the three-minute limit below.
			var ldtStartTime = new DateTime( DateTime.Now.Ticks );

			if( Owner == null )
			{
				// Polls every 300 ms until the main window exists and is active, then makes it the
				// owner and shows the dialog modally. After more than 3 minutes, roughly 600
				// polls, it gives up and returns false without showing the dialog.
				while( true )
				{
					if( Application.Current.MainWindow   != null
					    && Application.Current.MainWindow.IsActive )
					{
						Owner = Application.Current.MainWindow;

						return ShowDialog();
					}

					if( ( DateTime.Now - ldtStartTime ).TotalMinutes > 3 )
					{
						return false;
					}

					await Task.Delay( 300 );
				}
			}
			else
			{
				// With an owner already set, the dialog is shown modally at once.
				return ShowDialog();
			}
		}
	}
}
