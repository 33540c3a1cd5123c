/*
 * Fills a combo box with two translated choices, average then median, and broadcasts the chosen
 * index through the default MvvmLight messenger whenever the selection changes, so listeners never
 * reference the control directly.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Valrolin.mylife.Client.CommonUI.Messages;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    public partial class AverageOrMedianDropDownControl : UserControl
    {
        public AverageOrMedianDropDownControl()
        {
            InitializeComponent();
            // List order fixes the index sent on selection: 0 means average, 1 means median.
            List<AverageMedianViewModel> points = new List<AverageMedianViewModel>();
            AverageMedianViewModel Average = new AverageMedianViewModel(MylifeTranslationDesigner.GetJSEncodedString("Middle"));
            AverageMedianViewModel Median = new AverageMedianViewModel(MylifeTranslationDesigner.GetJSEncodedString("Median"));
            points.Add(Average);
            points.Add(Median);
            DataValueDropDown.ItemsSource = points;
            DataValueDropDown.SelectionChanged += SelectionChanged;
        }

        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection sends -1; receivers learn the choice from the index alone.
            Messenger.Default.Send(new cAverageOrMedianDataMessage((sender as ComboBox).SelectedIndex));
        }

        /// <summary>
        /// Item bound to the combo box; it only carries the display text.
        /// </summary>
        public class AverageMedianViewModel
        {
            public string TextValue { get; set; }

            public AverageMedianViewModel(string ptTextValue)
            {
                TextValue = ptTextValue;
            }
        }
    }
}
