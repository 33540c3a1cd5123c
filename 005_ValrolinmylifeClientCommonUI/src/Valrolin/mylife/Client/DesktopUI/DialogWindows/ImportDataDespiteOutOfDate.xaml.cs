/*
 * Modal dialog, centred over the main window, that asks whether to import out-of-date data. Its
 * translated message depends on whether the data lies in the future or the past. OK and Return set
 * DialogResult to true, Close sets it to false, and the window can be dragged by pressing the left
 * mouse button.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using MessageBox = System.Windows.MessageBox;

namespace Valrolin.mylife.Client.DesktopUI.DialogWindows
{
	public partial class ImportDataDespiteOutOfDate : Window
	{
		[DllImport("user32.dll")]
		private static extern IntPtr GetActiveWindow();

		public ImportDataDespiteOutOfDate(eOutOfDate peOutOfDate)
		{
			InitializeComponent();
			Owner = Application.Current.MainWindow;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;

			// Any value other than InFuture shows the past-data message.
			if (peOutOfDate == eOutOfDate.InFuture)
				tbMessage.Text = MylifeTranslationDesigner.GetString("DataToImportLieInFuture");
			else
				tbMessage.Text = MylifeTranslationDesigner.GetString("DataToImportInThePast");
		}

		private void btnClose_Clicked(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		private void btnOk_Clicked(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// The handler ignores its arguments, so passing nulls is enough to reuse it.
				btnOk_Clicked(null, null);
			}
		}
		
		private void SelectDeviceTypeForDataImport_OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove needs the left button to be down, so other buttons are filtered out first.
			if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
			{
				DragMove();
			}
		}
	}
}
