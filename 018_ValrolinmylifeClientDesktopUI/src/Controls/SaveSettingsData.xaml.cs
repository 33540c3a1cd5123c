/*
 * A WPF user control that exposes Save and Cancel commands and an IsCancelVisible flag as
 * dependency properties, so that the control's XAML and its users can bind to them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valrolin.mylife.Client.DesktopUI.Controls {
	/// <summary>
	/// Interaction logic for SaveSettingsData.xaml
	/// </summary>
	public partial class SaveSettingsData : UserControl {
		/// <summary>
		/// This is registered without metadata, so Save is null until it is set or bound; the same
		/// holds for Cancel.
		/// </summary>
		public static readonly DependencyProperty SaveProperty = DependencyProperty.Register(nameof(Save), typeof(ICommand), typeof(SaveSettingsData));
		public ICommand Save {
			get => (ICommand)GetValue(SaveProperty);
			set => SetValue(SaveProperty, value);
		}

		public static readonly DependencyProperty CancelProperty = DependencyProperty.Register(nameof(Cancel), typeof(ICommand), typeof(SaveSettingsData));


		public ICommand Cancel {
			get => (ICommand)GetValue(CancelProperty);
			set => SetValue(CancelProperty, value);
		}

		/// <summary>
		/// Choose to whether or not show Cancel button.
		/// </summary>
		public static readonly DependencyProperty IsCancelVisibleProperty = DependencyProperty.Register(nameof(IsCancelVisible), typeof(bool), typeof(SaveSettingsData), new PropertyMetadata(true));
		/// <summary>
		/// The metadata default is true, so the Cancel button shows unless this is set to false.
		/// </summary>
		public bool IsCancelVisible {
			get => (bool)GetValue(IsCancelVisibleProperty);
			set => SetValue(IsCancelVisibleProperty, value);
		}


		public SaveSettingsData() {
			InitializeComponent();
		}
	}
}
