/*
 * Popup that loads its XAML content and closes itself whenever the left mouse button is released
 * over a button inside it, as wired by the preview handler.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for LogbookViewHourPopup.xaml
    /// </summary>
    public partial class LogbookViewHourPopup : Popup
    {
        public LogbookViewHourPopup()
        {
            this.InitializeComponent();
        }

        private void Button_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.IsOpen = false;
        }
    }
}
