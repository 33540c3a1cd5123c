/*
 * Maps a page view model to Visible when its IsFilterHeaderSectionAvailable is true and to
 * Collapsed otherwise, including for a null value; only one-way binding is supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    public class InvertedFilterAvailableConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }

            // The cast throws InvalidCastException if the bound value is not an IPageViewModel.
            if (((IPageViewModel)value).IsFilterHeaderSectionAvailable)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
