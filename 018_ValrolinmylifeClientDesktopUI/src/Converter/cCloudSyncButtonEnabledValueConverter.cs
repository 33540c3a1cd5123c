/*
 * Maps a cloud sync state to a Visibility, so the sync button is collapsed only when syncing is
 * not available and is visible for every other state. Converting back is not supported.
 */
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.DesktopUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Calculates the visibility for the cloud sync button. Hidden if cloud sync is unavailable.
    /// </summary>
    public class cCloudSyncButtonEnabledValueConverter : IValueConverter
    {
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // The bound value must be a boxed eCloudSyncState, because any other value makes this
            // cast throw.
            if ((eCloudSyncState)poValue == eCloudSyncState.NotAvailable)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
