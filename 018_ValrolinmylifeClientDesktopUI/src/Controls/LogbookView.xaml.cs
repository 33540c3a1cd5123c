using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Valrolin.mylife.Client.CommonUI.Controls;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for LogbookView.xaml
    /// </summary>
    public partial class LogbookView : UserControl
    {
        public LogbookView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Searches for the ScrollViewer within a given element
        /// </summary>
        /// <param name="poElement"></param>
        /// <returns></returns>
        public static ScrollViewer GetScrollViewer(UIElement poElement)
        {
            if (poElement == null)
            {
                return null;
            }

            ScrollViewer result = null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(poElement) && result == null; i++)
            {
                if (VisualTreeHelper.GetChild(poElement, i) is ScrollViewer)
                {
                    result = (ScrollViewer)(VisualTreeHelper.GetChild(poElement, i));
                }
                else
                {
                    result = GetScrollViewer(VisualTreeHelper.GetChild(poElement, i) as UIElement);
                }
            }
            return result;
        }

        /// <summary>
        /// Forwards the horizontal offset of the outer scroll bar to the main grid and to the
        /// header, so the columns and the header move together.
        /// </summary>
        private void srv_horizontalScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Set the horizontal offset of the main view (datagrid) to the scrollviewer
            // Header 
            GetScrollViewer(this.LogbookDataGrid).ScrollToHorizontalOffset(e.HorizontalOffset);
            this.srv_headerCanvas.ScrollToHorizontalOffset(e.HorizontalOffset);
        }

        /// <summary>
        /// The outer bar scrolls in pixels over a Border that is Items.Count × row height tall,
        /// while the grids scroll in rows. The pixel offset is therefore divided by the row height:
        /// offset 150 with a row height 30 gives row 5.
        /// </summary>
        private void srv_verticalScrollViewer_ScrollChanged(object poSender, ScrollChangedEventArgs poEventArgs)
        {
            var oScrollViewer = (ScrollViewer)poSender;
            double rowHeight = (double)Application.Current.FindResource("LogbookViewColumnHeight");

            ScrollViewer mainscrollViewer = GetScrollViewer(this.LogbookDataGrid);
            ScrollViewer leftColumnScrollViewer = GetScrollViewer(this.itemsControl_leftColumn);
            ScrollViewer rightColumnScrollViewer = GetScrollViewer(this.datagrid_rightColumn);
            // Setzte die Verticale scroll position auf die scheinbare Anzahl Zeilen

            var scrollPosition = poEventArgs.VerticalOffset / rowHeight;
            // At the end of the bar, the full scrollable height is passed on, which far exceeds
            // the row count, so the grids scroll past their last row and an empty line shows.
            if (oScrollViewer.ScrollableHeight == poEventArgs.VerticalOffset)
            {
                // --> Wenn am ende angekommen
                // wir wollen einen Leeren Datensatz sehen, also scrollen wir aus der content area der datagrid raus

                scrollPosition = oScrollViewer.ScrollableHeight;
            }

            mainscrollViewer.ScrollToVerticalOffset(scrollPosition);
            leftColumnScrollViewer.ScrollToVerticalOffset(scrollPosition);
            rightColumnScrollViewer.ScrollToVerticalOffset(scrollPosition);
        }

        /// <summary>
        /// Reacts on a mousewheel and scrolls trough the given amount of rows for every mouse move.
        /// </summary>
        /// <param name="poSender"></param>
        /// <param name="poEventArgs"></param>
        private void DataGrid_PreviewMouseWheel(object poSender, MouseWheelEventArgs poEventArgs)
        {
            var rowHeight = (double)Application.Current.FindResource("LogbookViewColumnHeight");

            poEventArgs.Handled = true;
            if (poEventArgs.Delta < 0)
            {
                this.srv_verticalScrollViewer.ScrollToVerticalOffset(this.srv_verticalScrollViewer.VerticalOffset + rowHeight);
            }
            else
            {
                this.srv_verticalScrollViewer.ScrollToVerticalOffset(this.srv_verticalScrollViewer.VerticalOffset - rowHeight);
            }
        }

        private void cell_focused(object sender, RoutedEventArgs e)
        {
        }
    }
}
