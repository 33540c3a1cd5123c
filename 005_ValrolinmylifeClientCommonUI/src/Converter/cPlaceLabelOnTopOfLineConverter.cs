namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Computes a margin that centres a label horizontally over a line segment and places it above
    /// the line. The instance caches its last result, so a shared instance serves every binding
    /// that uses it.
    /// </summary>
    public class cPlaceLabelOnTopOfLineConverter : IMultiValueConverter
    {
        #region Constants and Fields

        /// <summary>
        /// A value of -1 marks an empty cache, because the cache check below requires a positive
        /// width.
        /// </summary>
        private double            ldOldWith = -1.0;
        private Thickness         ldOlThickness;
        private double            ldOlX1;
        private double            ldOlX2;
        private double            ldOldY;

        #endregion

        #region Implemented Interfaces

        #region IMultiValueConverter

        /// <summary>
        ///     Converts the specified values into a label margin.
        /// </summary>
        /// <returns>
        ///     <see cref="Thickness" /> value that places the label.
        /// </returns>
        /// <param name="poValues">
        ///     <see cref="double" /> X1, X2 and Y position of the line and the width of the label.
        /// </param>
        /// <remarks>
        ///     Places the date-label centered over the points.
        /// </remarks>
        public object Convert(object[] poValues, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // X1, X2, Y and the label width at index 3 are checked for UnsetValue.
            if (poValues[0] == DependencyProperty.UnsetValue || poValues[1] == DependencyProperty.UnsetValue
                || poValues[2] == DependencyProperty.UnsetValue || poValues[3] == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            double ldX1            = (double)poValues[0];
            double ldX2            = (double)poValues[1];
            double ldY             = (double)poValues[2];
            double ldLabelWidth    = (double)poValues[3];

            // If the line has not moved and the label width changed by less than 10, the old
            // margin is reused. This stops the label from jittering as its measured width settles.
            if (ldOldY == ldY && ldOlX1 == ldX1 && ldX2 == ldOlX2 && ldOldWith > 0)
            {
                if (ldLabelWidth > ldOldWith && ldLabelWidth - ldOldWith < 10)
                {
                    return ldOlThickness;
                }

                if (ldOldWith > ldLabelWidth && ldOldWith - ldLabelWidth < 10)
                {
                    return ldOlThickness;
                }

                if (ldOldWith == ldLabelWidth)
                {
                    return ldOlThickness;
                }
            }

            // Example: X1=100, X2=200, label width 40 gives centre 150 and left 130.
            double ldWidth    = ldX2 - ldX1;
            double ldHafWidth = ldWidth / 2;
            double ldCenter   = ldX1 + ldHafWidth;



            double ldHalfLabel = ldLabelWidth / 2;
            double ldLeft      = ldCenter - ldHalfLabel;

            // The label sits 17 units above the line's Y.
            ldOlThickness = new Thickness(ldLeft, ldY - 17, 0, 0);

            ldOldWith = ldLabelWidth;
            ldOlX1    = ldX1;
            ldOlX2    = ldX2;
            ldOldY    = ldY;

            return ldOlThickness;
        }

        /// <summary>
        ///     Converts the label margin back into sub values.
        /// </summary>
        /// <remarks>Not implemented</remarks>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
