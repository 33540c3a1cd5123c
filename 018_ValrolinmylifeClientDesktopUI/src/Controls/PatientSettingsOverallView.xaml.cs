/*
 * Code-behind for a patient settings view built on UserControlViewBase. When the items control
 * named in the SizeChanged handler is resized, it finds where the first row of laid-out items ends
 * by comparing each container's horizontal position. It also offers a static helper that searches
 * an element's visual subtree depth-first and returns the first Rectangle it meets.
 */
using Valrolin.mylife.Client.CommonUI;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for PatientSettingsOverallView.xaml
    /// </summary>
    public partial class PatientSettingsOverallView : UserControlViewBase
    {
        public PatientSettingsOverallView()
        {
            this.InitializeComponent();
        }

        private void WrapPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Control wrapPanel = (Control)sender;
            // Index of the first item that starts a new row, or -1 when every item fits on one
            // row.
            int nextRowIndex = GetItemsInFirstRow(wrapPanel);
            if(nextRowIndex > - 1)
            {
                for(;nextRowIndex < ((ItemsControl)wrapPanel).Items.Count; nextRowIndex++)
                {
                    FrameworkElement firstRowElement = (FrameworkElement)((ItemsControl)wrapPanel).ItemContainerGenerator.ContainerFromIndex(nextRowIndex);
                }
            }
        }

        /// <summary>
        /// Each item container's origin is translated into the panel's coordinates. An x that does
        /// not grow means the item wrapped to a new line. With x positions 0, 100, 200, 0 the loop
        /// stops at index 3, which is both the count of items in the first row and the index that
        /// begins the second.
        /// </summary>
        private static int GetItemsInFirstRow(Control wrapPanel)
        {
            double lastXPos = -1.0;
            int itemPosition = 0;
            for(; itemPosition < ((ItemsControl)wrapPanel).Items.Count; itemPosition++)
            {
                FrameworkElement itemElement = (FrameworkElement)((ItemsControl)wrapPanel).ItemContainerGenerator.ContainerFromIndex(itemPosition);
                object userItem = ((ItemsControl)wrapPanel).Items[itemPosition];
                double xPos = itemElement.TranslatePoint(new Point(), wrapPanel).X;
                if(xPos <= lastXPos)
                {
                    break;
                }
                lastXPos = xPos;
            }
            // If the loop ran past the last item without a wrap, there is no second row and -1 is
            // returned.
            if(itemPosition >= ((ItemsControl)wrapPanel).Items.Count)
            {
                return -1;
            }
            return itemPosition;
        }

        /// <summary>
        /// Depth-first in child order: each child is either a Rectangle or is searched recursively
        /// before its next sibling is checked. The loop ends as soon as one is found, and null is
        /// returned for a null element or a subtree without a Rectangle.
        /// </summary>
        public static System.Windows.Shapes.Rectangle GetRectangle(UIElement poElement)
        {
            if (poElement == null) { return null; }
            System.Windows.Shapes.Rectangle theRect = null;
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(poElement) && theRect == null; i++)
            {
                if (System.Windows.Media.VisualTreeHelper.GetChild(poElement, i) is System.Windows.Shapes.Rectangle)
                {
                    theRect = (System.Windows.Shapes.Rectangle)System.Windows.Media.VisualTreeHelper.GetChild(poElement, i);
                }
                else
                {
                    theRect = GetRectangle(System.Windows.Media.VisualTreeHelper.GetChild(poElement, i) as UIElement);
                }
            }
            return theRect;
        }

    }
}
