using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Valrolin.mylife.Client.DesktopUI.UiCode
{
    internal static class cXamlClientCoreExtensions
    {
        #region public

        /// <summary>
        ///     Sets the width to maximum required with when dropping down.
        /// </summary>
        /// <param name="loComboBox">The combo box.</param>
        /// <remarks>
        ///     This method works even when preloading of the elements is set.
        /// </remarks>
        public static void SetWidthFromItems(this ComboBox loComboBox)
        {
            // Item containers exist only once the drop-down has opened. The automation provider
            // opens it in code, and it is collapsed again after the width is set.
            var loPeer = new ComboBoxAutomationPeer(loComboBox);
            var loProvider = (IExpandCollapseProvider) loPeer.GetPattern(PatternInterface.ExpandCollapse);
            EventHandler loEventHandler = null;
            // Hooked to both StatusChanged and DropDownOpened because either may come last. It
            // acts only when the drop-down is open and containers exist, then unsubscribes so it
            // runs once.
            loEventHandler = delegate
            {
                if (loComboBox.IsDropDownOpen && loComboBox.ItemContainerGenerator.Status
                    == GeneratorStatus.ContainersGenerated)
                {
                    var lnMaxWidth = 0.0;
                    foreach (var loItem in loComboBox.Items)
                    {
                        var loItemContainer = (ComboBoxItem) loComboBox.ItemContainerGenerator.ContainerFromItem(loItem);
                        // Measuring with unlimited space gives each item's natural width.
                        loItemContainer.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        if (loItemContainer.DesiredSize.Width > lnMaxWidth)
                        {
                            lnMaxWidth = loItemContainer.DesiredSize.Width;
                        }
                    }

                    // Adds 56 to the widest item. For example, a widest item of 120 gives a width
                    // of 176.
                    loComboBox.Width = 56.0 + lnMaxWidth;
                    loComboBox.ItemContainerGenerator.StatusChanged -= loEventHandler;
                    loComboBox.DropDownOpened -= loEventHandler;
                    loProvider.Collapse();
                }
            };
            loComboBox.ItemContainerGenerator.StatusChanged += loEventHandler;
            loComboBox.DropDownOpened += loEventHandler;
            loProvider.Expand();
        }

        /// <summary>
        ///     Converts this bool to a visibility value.
        /// </summary>
        /// <param name="self">if set to <c>true</c> [self].</param>
        /// <returns>
        ///     <code>Visibility.Visible</code> if set to true, otherwise <code>Visibility.Hidden</code>
        /// </returns>
        public static Visibility AsVisibility(this bool self)
        {
            // False maps to Hidden rather than Collapsed, so the element keeps its layout space.
            return self ? Visibility.Visible : Visibility.Hidden;
        }

        #endregion
    }
}
