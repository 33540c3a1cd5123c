/*
 * Maps a patient's invitation state to an icon resource for the patient list.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;

namespace Valrolin.mylife.Client.DesktopUI.Converter
{
    public class cPatientListInvitePatientStateToIconConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An unset input is passed through, so the binding uses its fallback value instead of
            // failing.
            if (value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            switch ((ePatientInvitationState)value)
            {
                // FindResource throws if a key is missing from the application resources, so each
                // of these four keys must be defined.
                case ePatientInvitationState.Accepted:
                    return Application.Current.FindResource("InvitePatientAccepted");
                case ePatientInvitationState.Declined:
                    return Application.Current.FindResource("InvitePatientDeclined");
                case ePatientInvitationState.InProgress:
                    return Application.Current.FindResource("InvitePatientInProgress");
                case ePatientInvitationState.NotYetInvited:
                    return Application.Current.FindResource("InvitePatientNew");
                // Any other state, including None, yields no icon; the visibility converter hides
                // None as well.
                default:
                    return DependencyProperty.UnsetValue;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
