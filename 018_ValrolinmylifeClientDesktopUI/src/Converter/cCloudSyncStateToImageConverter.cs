/*
 * Picks the image for the current cloud sync state by looking up an application resource key and
 * returning it as a BitmapImage. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Valrolin.mylife.Client.CommonUI.UIServices;

namespace Valrolin.mylife.Client.DesktopUI.Converter
{
  public class cCloudSyncStateToImageConverter : IValueConverter
  {
    public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
    {
      // CloudNA is used for NotAvailable and for any state without its own case below.
      var lsImageResource = "CloudNA";
      switch ((eCloudSyncState)poValue)
      {
        case eCloudSyncState.Failed:
          lsImageResource = "CloudFailed";
          break;
        case eCloudSyncState.Successful:
          lsImageResource = "CloudSuccess";
          break;
        case eCloudSyncState.IsSynchronizing:
          lsImageResource = "SyncArrows";
          break;
      }
      // FindResource throws when the key is missing, and a resource of another type turns into
      // null through the as cast.
      return Application.Current.FindResource(lsImageResource) as System.Windows.Media.Imaging.BitmapImage;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
