namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// Returns half an element's width, which is used to position a marker at the horizontal centre
    /// of an element or of an adorned element.
    /// </summary>
    public class cUIElementWidthToHorizontalOffsetConverter : IValueConverter
    {
        #region Implemented Interfaces

        #region IValueConverter

        /// <summary>
        ///     Converts a value.
        /// </summary>
        /// <returns>
        ///     A converted value.
        ///     If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">
        ///     The value that is produced by the binding target.
        /// </param>
        /// <param name="targetType">
        ///     The type to convert to.
        /// </param>
        /// <param name="parameter">
        ///     The converter parameter to use.
        /// </param>
        ///     
        /// <remarks>
        ///     Returns the widht/2 of a dependlobject. The dependlobject can be a framewoek element
        ///     or an adornedElementPlaceholder. If the dependlobject is an a AdornedElementPlaceholder
        ///     then the witdh ofthe AdornedElement is used. e.g. the placeholder where the exlamation mark
        ///     should be.    
        /// </remarks>
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            double ldWidth = 0;

            // The direct cast throws for any value that is not a FrameworkElement.
            FrameworkElement fre = (FrameworkElement)poValue;
            // For an adorner placeholder the adorned element's rendered ActualWidth is used. A
            // non-framework adorned element gives 0.
            if (fre is AdornedElementPlaceholder)
            {
                UIElement uie = ((AdornedElementPlaceholder)fre).AdornedElement;
                if (uie is FrameworkElement)
                {
                    ldWidth        = ((FrameworkElement)uie).ActualWidth; 
                }
            }
            else
            {
                // Width is the requested width, so an element without an explicit Width gives NaN
                // here.
                ldWidth = fre.Width;
            }

            return (ldWidth / 2);
        }

        /// <summary>
        ///     Converts a value.
        /// </summary>
        /// <returns>
        ///     A converted value.
        ///     If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">
        ///     The value that is produced by the binding target.
        /// </param>
        /// <param name="targetType">
        ///     The type to convert to.
        /// </param>
        /// <param name="parameter">
        ///     The converter parameter to use.
        /// </param>
        /// <param name="culture">
        ///     The culture to use in the converter.
        /// </param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
