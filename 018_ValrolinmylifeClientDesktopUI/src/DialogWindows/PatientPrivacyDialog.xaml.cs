/*
 * Consent dialog that shows links to the patient consent and privacy pages of the configured web
 * service, and accepts OK only once the consent box is ticked. The constructor builds both links
 * from the user preferences' base URL with an empty country query, and shows each address without
 * the query as text. Clicking a link completes the query with the installation country's
 * two-letter code, or drops it, then opens the result through Process.Start; any failure shows an
 * error dialog. Ticking and unticking the box keeps ConfirmationTimeStamp in step for the caller.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Navigation;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.Controls;
using Valrolin.mylife.Client.CommonUI.Dialogs;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.DesktopUI.DialogWindows;

public partial class PatientPrivacyDialog
{
    private const string PATIENT_CONSENT_PATH = "/PatientConsent";
    private const string PATIENT_POLICY_PATH = "/privacy";
    private const string COUNTRY_PARAMETERED = "?country=";
    private const string LANG_PARAMETERED = "?lang=";

    /// <summary>
    /// Kept for Hyperlink_RequestNavigate, which reads the installation country from the user
    /// preferences at click time.
    /// </summary>
    private IExecutionContext moExecutionContext;



    /// <summary>
    /// Time the consent box was last ticked; DateTime.MinValue while it is unticked or was never
    /// ticked.
    /// </summary>
    public DateTime ConfirmationTimeStamp { get; private set; }

    #region Native Functions

    [DllImport("user32.dll")]
    private static extern IntPtr GetActiveWindow();

    #endregion

    public PatientPrivacyDialog(IExecutionContext poExecutionContext)
    {
        moExecutionContext = poExecutionContext;

        InitializeComponent();

        try
        {
            var activeWindow = GetActiveWindow();

            var owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(window => new WindowInteropHelper(window).Handle == activeWindow);
            Owner = owner;
            var url = poExecutionContext.GetUserPreferences().WebserviceBaseUrl;

            // With base URL B this link targets B/PatientConsent?country= while the text shows
            // B/PatientConsent; a null or malformed base makes the Uri constructor throw, and the
            // catch then centres on the screen.
            hlPatientConsent.NavigateUri = new Uri(url + PATIENT_CONSENT_PATH + COUNTRY_PARAMETERED);
            txtPatientConsent.Text = url + PATIENT_CONSENT_PATH;

            hlPatientPolicy.NavigateUri = new Uri(url + PATIENT_POLICY_PATH + COUNTRY_PARAMETERED);
            txtPatientPolicy.Text = url + PATIENT_POLICY_PATH;

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
        catch (Exception)
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }

    #region Events

    private void btnClose_Clicked(object sender, RoutedEventArgs e)
    {
        DialogResult = false;

        Close();
    }

    private void btnOk_Clicked(object sender, RoutedEventArgs e)
    {
        // An unticked or indeterminate box makes OK do nothing, so the dialog stays open.
        if (ckbPatientConsent.IsChecked != true)
        {
            return;
        }

        DialogResult = true;

        Close();
    }

    private void SelectDeviceTypeForDataImport_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
        {
            DragMove();
        }
    }

    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        try
        {
            // Applies only to a URI ending in lang=, which gets the current UI language's
            // two-letter code appended.
            if (e.Uri.ToString().ToLower().EndsWith("lang="))
            {
                Process.Start(e.Uri.ToString() + CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
            }
            else if (e.Uri.ToString().ToLower().EndsWith("country="))
            {
                var myCountryMapping = new cCountryMapping();
                string code = myCountryMapping.GetCurrentCountryIn2Iso(moExecutionContext.GetUserPreferences().InstallationCountryName);
                if (!string.IsNullOrWhiteSpace(code))
                {
                    Process.Start(e.Uri.ToString() + code);
                }
                else
                {
                    // With no country code, everything from the last ? is removed, so
                    // B/privacy?country= opens B/privacy.
                    Process.Start(e.Uri.ToString().Remove(e.Uri.ToString().LastIndexOf("?")));
                }
            }
            else
            {
                Process.Start(e.Uri.ToString());
            }
        }
        catch (Exception ex)
        {
            // The message joins the exception text with its inner exception, if there is one.
            var errorDialog = new MessageDialog(MylifeTranslationDesigner.GetString("Error"), ex.Message + " " + ex.InnerException, false, TypeOfMessage.Error);
            errorDialog.ShowDialog();
        }
    }

    private void ckbPatientConsent_Checked(object sender, RoutedEventArgs e)
    {
        ConfirmationTimeStamp = DateTime.Now;
    }

    private void ckbPatientConsent_Unchecked(object sender, RoutedEventArgs e)
    {
        ConfirmationTimeStamp = DateTime.MinValue;
    }

    #endregion
}
