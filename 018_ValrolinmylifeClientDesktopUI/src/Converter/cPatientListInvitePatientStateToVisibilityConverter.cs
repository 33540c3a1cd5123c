/*
 * Turns an invitation state into visibility: hidden for None or an unset value, visible for every
 * other state. Hidden elements keep their layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;

namespace Valrolin.mylife.Client.DesktopUI.Converter
{
    public class cPatientListInvitePatientStateToVisibilityConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
            {
                return Visibility.Hidden;
            }
            // Any value that is not an ePatientInvitationState makes this cast throw.
            return  ((ePatientInvitationState)value==ePatientInvitationState.None) ? Visibility.Hidden : Visibility.Visible;
           
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
