namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using Valrolin.mylife.Core.Common;

    /// <summary>
    /// Converts a height from SI to any unit
    /// </summary>
    public class cHeightConverter : IMultiValueConverter
    {
        #region Constants and Fields

        /// <summary>
        /// The last displayed unit, which ConvertBack uses to interpret typed text.
        /// </summary>
        private eHeightUnit meHeightUnit;

        private string      mtHeight;

        #endregion

        #region Implemented Interfaces

        #region IMultiValueConverter

        /// <summary>
        /// Converts the height from SI to the given unit
        /// </summary>
        /// <param name="values">sHeight, eHeightUnit</param>
        /// <param name="targetType">not use</param>
        /// <param name="parameter">not use</param>
        /// <param name="culture">not use</param>
        /// <returns>the height in different unit</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(values[0] is sHeight) || !(values[1] is eHeightUnit))
            {
                return string.Empty;
            }

            this.meHeightUnit = (eHeightUnit)values[1];
            if (this.meHeightUnit == eHeightUnit.IMPERIAL)
            {
                // Show the feet
                this.mtHeight = ((sHeight)values[0]).AsFeet.ToString();
            }
            else
            {
                this.mtHeight = ((sHeight)values[0]).GetAsTextInUnits(this.meHeightUnit);
            }

            // A height of "0" shows as an empty field.
            if (this.mtHeight.Equals("0"))
            {
                return string.Empty;
            }

            return this.mtHeight;
        }

        /// <summary>
        /// Converts the value from any unit to SI
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">not use</param>
        /// <param name="parameter">not use</param>
        /// <param name="culture">not use</param>
        /// <returns>sHeight</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            decimal lHeight;
            var lHeightText = value as string;
            if (lHeightText != null)
            {
                // Empty text is handed back unchanged instead of being converted to a height.
                if (string.IsNullOrEmpty(lHeightText))
                {
                    return new[] { value }; 
                }

                // AllowDecimalPoint rejects signs and thousands separators, so negative input
                // falls through as invalid.
                if (decimal.TryParse(lHeightText, NumberStyles.AllowDecimalPoint, culture, out lHeight))
                {
                    switch (this.meHeightUnit)
                    {
                        case eHeightUnit.METRIC:
                            return new object[] { sHeight.FromCentimeters(lHeight) };

                        case eHeightUnit.IMPERIAL:

                            // Feet input is accepted only if it round-trips to text of the same
                            // length. Otherwise the raw text is returned unchanged.
                            if (sHeight.FromFeet(lHeight).AsFeet.ToString().Length != lHeightText.Length)
                            {
                                return new[] { value }; 
                            }

                            return new object[] { sHeight.FromFeet(lHeight) };

                        default:
                            throw new NotImplementedException();
                    }
                }
            }

            // Text that is no plain number is not written back and marks the field invalid.
            return new[] { DependencyProperty.UnsetValue };
        }

        #endregion

        #endregion
    }
}
