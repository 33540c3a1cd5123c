/*
 * Builds the About page's legal links, which are privacy, terms and patient consent, and opens
 * them in the system's default handler. The constructor sets the visible link text according to
 * the brand flag. When a link is clicked, Hyperlink_RequestNavigate matches its URI against the
 * three target keys and asks GetDetailUrls for the brand's base address. It then adds the UI
 * language or the current country's two-letter code before starting the process. Any failure is
 * shown in an error dialog rather than propagated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Autofac;
using CommonServiceLocator;
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.Dialogs;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.ToggleSwitch;
using static System.Int32;

namespace Valrolin.mylife.Client.DesktopUI.Pages
{
    /// <summary>
    ///     Interaktionslogik für AboutSoftwarePage.xaml
    /// </summary>
    public partial class AboutSoftwarePage : UserControlViewBase
    {
        /// <summary>
        /// Lower-case keys used both as the argument to GetDetailUrls and as the substrings
        /// searched for in the lower-cased clicked URI.
        /// </summary>
        private static readonly string PRIVACY = "privacy";
        private static readonly string TERMS = "terms";
        private static readonly string PATIENT_CONSENT = "patientconsent";

        /// <summary>
        ///     Creates a new instance of <see cref="AboutSoftwarePage" />
        /// </summary>
        public AboutSoftwarePage()
        {
            InitializeComponent();
            // Only the displayed text depends on the brand here; the address actually opened is
            // rebuilt from the same flag in GetDetailUrls.
            if (cToggleSwitchService.Instance.IsNonMylifeBrand)
            {
                HyperlinkPrivacy.Inlines.Add("www.vendor-software.example/privacy");
                HyperlinkTerms.Inlines.Add("www.vendor-software.example/terms");
                HyperlinkPatientConsent.Inlines.Add("www.vendor-software.example/PatientConsent");
            }
            else
            {
                HyperlinkPrivacy.Inlines.Add("www.app-software.example/privacy");
                HyperlinkTerms.Inlines.Add("www.app-software.example/terms");
                HyperlinkPatientConsent.Inlines.Add("www.app-software.example/PatientConsent");
            }
        }

        /// <summary>
        /// Returns an address ending in an open query parameter, "lang=" or "country=", which
        /// Hyperlink_RequestNavigate completes. An unknown target returns just the brand root.
        /// </summary>
        private static string GetDetailUrls(string ptTarget)
        {
            var loPatientConsent = string.Empty;
            var loRoot = string.Empty;
            if (cToggleSwitchService.Instance.IsNonMylifeBrand)
            {
                loRoot = "https://vendor-software.example/";
                loPatientConsent = "www.vendor-software.example/";
            }
            else
            {
                loRoot = "https://app-software.example/";
                loPatientConsent = "www.app-software.example/";
            }
            // Privacy and terms use the https root, while patient consent uses a separate base, so
            // that branch is checked independently after the first chain.
            if (ptTarget.Equals(PRIVACY))
            {
                return loRoot + "privacy?lang=";
            }
            else if (ptTarget.Equals(TERMS))
            {
                return loRoot + "terms?lang=";
            }
            if (ptTarget.Equals(PATIENT_CONSENT))
            {
                return loPatientConsent + "PatientConsent?country=";
            }
            else
            {
                return loRoot;
            }
        }

        /// <summary>
        /// Replaces the clicked URI with a detail address whenever it contains one of the keys. The
        /// checks run in the order privacy, terms, patient consent, and the first match wins. A URI
        /// matching none is opened unchanged.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            var loUri = e.Uri.ToString();
            if (e.Uri.ToString().ToLower().Contains(PRIVACY))
            {
                loUri = GetDetailUrls(PRIVACY);
            }
            else if (e.Uri.ToString().ToLower().Contains(TERMS))
            {
                loUri = GetDetailUrls(TERMS);
            }
            else if (e.Uri.ToString().ToLower().Contains(PATIENT_CONSENT))
            {
                loUri = GetDetailUrls(PATIENT_CONSENT);
            }

            try
            {
                // The suffix of the resolved address decides what is appended. For example,
                // privacy under a German UI culture ends in "privacy?lang=de".
                if (loUri.ToString().ToLower()
                    .EndsWith("lang="))
                {
                    Process.Start(loUri.ToString() + CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
                }
                else if (loUri.ToString().ToLower().EndsWith("country="))
                {
                    var loData = this.DataContext as cAboutSoftwarePage;
                    // The country name comes from the page's view model. The lookup turns it into
                    // a two-letter code that completes the "country=" parameter.
                    var loISO = new cCountryMapping().GetCurrentCountryIn2Iso(loData.GetCurrentCountryName());
                    if (!string.IsNullOrWhiteSpace(loISO))
                    {
                        Process.Start(loUri.ToString() + loISO);
                    }
                    else
                    {
                        // With no country code, everything from the last "?" is cut off, so the
                        // link opens as plain ".../PatientConsent" with no query.
                        Process.Start(loUri.ToString().Remove(loUri.ToString().LastIndexOf("?")));
                    }
                }
                else
                {
                    Process.Start(loUri.ToString());
                }
            }
            catch (Exception ex)
            {
                var loDialog = new MessageDialog(MylifeTranslationDesigner.GetString("Error"),
                                                 ex.Message + " " + ex.InnerException,
                                                 false,
                                                 Services.TypeOfMessage.Error);
                loDialog.ShowDialog();
            }
        }

        private void btnCheckUpdate_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
