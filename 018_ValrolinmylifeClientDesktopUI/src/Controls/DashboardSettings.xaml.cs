/*
 * Code-behind for a settings panel backed by a cDashboardSettingsControl view model. On load it
 * decides whether the administration checkbox can be changed, fills the password box and builds
 * the registration link from the selected language. Typed passwords go back to the view model
 * through PasswordChanged. A key combination raised by ApplicationView toggles whether the web
 * service URL is shown. Loaded attaches the key and link handlers and Unloaded removes them.
 */
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.Dialogs;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.ToggleSwitch;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for DashboardSettings.xaml
    /// </summary>
    public partial class DashboardSettings : UserControlViewBase
    {
        /// <summary>
        /// Set once from the brand toggle when the type is initialized, so a later change of the
        /// toggle does not affect it. The {0} placeholder receives a two-letter language code.
        /// </summary>
        private static string REGISTER_URL = GetRegisterURL();
        private const string COUNTRY_NAME_GERMANY = "Deutschland";

        public DashboardSettings()
        {
            this.InitializeComponent();

            this.Loaded += DashboardSettings_Loaded;
            this.Unloaded += DashboardSettings_Unloaded;
        }

        private static string GetRegisterURL()
        {
            if (cToggleSwitchService.Instance.IsNonMylifeBrand)
            {
                return "https://partner-portal.example/register?lang={0}";
            }

            return "https://register-portal.example/register?lang={0}";
        }

        /// <summary>
        /// Detaches the key and link handlers. If the same instance is loaded again, the setup in
        /// Loaded runs again and attaches them.
        /// </summary>
        private void DashboardSettings_Unloaded(object sender, RoutedEventArgs e)
        {
            ApplicationView.ValrolinWSKeyKombinationPressed -= ApplicationView_ValrolinWSKeyKombinationPressed;
            hlRegister.RequestNavigate -= Hyperlink_RequestNavigate;
        }

        /// <summary>
        /// Handles the ValrolinWSKeyKombinationPressed event of the ApplicationView control.
        /// </summary>
        private void ApplicationView_ValrolinWSKeyKombinationPressed()
        {
            cDashboardSettingsControl oSettings = this.DataContext as cDashboardSettingsControl;

            // Nothing happens when DataContext is null or is not a cDashboardSettingsControl.
            if (oSettings == null) return;

            if (oSettings.WebserviceUrlIsVisible)
            {
                oSettings.WebserviceUrlIsVisible = false;
            }
            else
            {
                oSettings.WebserviceUrlIsVisible = true;
            }
        }

        private void DashboardSettings_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps a single subscription even if Loaded fires more than
            // once for the same instance.
            hlRegister.RequestNavigate -= Hyperlink_RequestNavigate;
            hlRegister.RequestNavigate += Hyperlink_RequestNavigate;

            // The link handler is attached before this check, so it stays active without a view
            // model. The key handler and the view-model setup are skipped.
            if (DataContext == null) return;

            ApplicationView.ValrolinWSKeyKombinationPressed += ApplicationView_ValrolinWSKeyKombinationPressed;

            // A non-null DataContext of any other type makes this cast throw InvalidCastException.
            cDashboardSettingsControl vm = (cDashboardSettingsControl)DataContext;
                
            // When the country is Germany and administration is currently off, the checkbox is
            // locked. Every other combination leaves it editable.
            if (vm.SelectedCountry == COUNTRY_NAME_GERMANY && vm.AdministrationEnabled == false)
            {
                chkAdministrationEnabled.IsEnabled = false;
            }
            else
            {
                chkAdministrationEnabled.IsEnabled = true;
            }
                
            // PasswordBox.Password cannot be bound, so it is filled by hand. Setting it raises
            // PasswordChanged, which writes the same value back.
            pbPassword.Password = vm.OnlineAccountUserPassword;
                
            Core.AppLanguage.Language.cLocale oSelectedLanguage = vm.SelectedLanguage;
                
            // Uses the first two characters of the locale name: "de-DE" gives "de", which replaces
            // {0}. A name shorter than two characters makes Substring throw.
            var uriToLaunch = new Uri(String.Format(REGISTER_URL,oSelectedLanguage.Name.Substring(0, 2)));
                
            hlRegister.NavigateUri = uriToLaunch;
                
        }


        private void OnAdministrationCanNotBeDisabledEventHandler(object sender, EventArgs eventArgs)
        {
            MessageDialog oMessageDialog = new MessageDialog(MylifeTranslationDesigner.GetString("Information"),
                MylifeTranslationDesigner.GetString("PatientAdministrationCanNotBeDisabled"), false, TypeOfMessage.Information);

            oMessageDialog.ShowDialog();
        }

        private void pbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password cannot be bound, so the typed password is handed on here.
            if (DataContext is cDashboardSettingsControl vm) vm.OnlineAccountUserPassword = pbPassword.Password;
        }

        private void Hyperlink_RequestNavigate(object sender,RequestNavigateEventArgs e)
        {
            try
            {
                // The URI is opened only when the link has no target frame name.
                if (string.IsNullOrWhiteSpace(e.Target))
                {
                    Process.Start(e.Uri.ToString());
                }
            }
            catch (Exception ex)
            {
                // The text is the message, a space, then the full inner exception text. It is just
                // the message and a trailing space when there is no inner exception.
                MessageDialog oMessageDialog = new MessageDialog(MylifeTranslationDesigner.GetString("Error"),ex.Message + " " + ex.InnerException?.ToString(), false, TypeOfMessage.Error);

                oMessageDialog.ShowDialog();
            }
        }
    }
}
