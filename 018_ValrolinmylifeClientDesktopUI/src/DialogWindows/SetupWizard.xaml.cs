/*
 * Four-page setup wizard that steps through administration mode, regional, date/time and units
 * pages backed by a cSetupWizard view model. Next and Back move one page at a time, setting a
 * private flag for each page and mirroring every flag into the matching view model property, so
 * exactly one page flag is true at any time. Finish leaves Result true; Close leaves it false and
 * ends the whole process. The constructor builds the view model from the preferences, language
 * service and distributor source, and sets the app window that matches the Win32 active window as
 * owner.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Data.DataSource;
using System.Runtime.InteropServices;

namespace Valrolin.mylife.Client.DesktopUI.DialogWindows;

public partial class SetupWizard
{
    private IUserDataSource moDataSource;
    /// <summary>
    /// Public field holding the preferences passed in; the view model receives the same object.
    /// </summary>
    public cUserPreferences moPreferences;
    private cSetupWizard moViewmodel;
    private IExecutionContext moContext;

    /// <summary>
    /// True only after Finish; Close sets it false before ending the process.
    /// </summary>
    public bool Result { get; set; }

    #region Visibility Booleans

    /// <summary>
    /// Start state: the administration mode page, with Next shown and Previous and Finish hidden.
    /// </summary>
    private bool mbAdministrationModeVisible = true;
    private bool mbRegionalVisible;
    private bool mbDateTimeVisible;
    private bool mbUnitsVisible;
    private bool mbNextVisible = true;
    private bool mbPreviousVisible;
    private bool mbFinishVisible;

    #endregion

    #region Constructor

    public SetupWizard(
        IUserDataSource poDataSource,
        cUserPreferences poPreferences,
        cLanguageService poLanguageService,
        iDistributorDataSource poDistributorDataSource,
        IExecutionContext poContext
        )
    {
        moContext = poContext;

        moDataSource = poDataSource;
        moPreferences = poPreferences;

        moViewmodel = new cSetupWizard(poPreferences, poLanguageService, poDistributorDataSource);
        // Set before InitializeComponent so the XAML bindings resolve against the view model from
        // the start.
        DataContext = moViewmodel;

        InitializeComponent();


        try
        {
            var activeWindow = GetActiveWindow();

            // If this lookup throws, the empty catch leaves the wizard unowned and its start
            // location unchanged.
            var owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(window => new WindowInteropHelper(window).Handle == activeWindow);
            Owner = owner;
        }
        catch (Exception)
        {
        }
    }

    #endregion

    #region Native Functions

    /// <summary>
    /// Win32 handle of the active window on the calling thread, used for the owner lookup.
    /// </summary>
    [DllImport("user32.dll")]
    static extern IntPtr GetActiveWindow();

    #endregion

    #region Events

    private void SelectDeviceTypeForDataImport_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
        {
            DragMove();
        }
    }

    #region Navigation Button Events

    private void btnNext_Click(object sender, RoutedEventArgs e)
    {
        // The branches test the page flags in order, so only the page now shown advances; on the
        // units page no branch matches and Next does nothing.
        if (mbAdministrationModeVisible == true)
        {
            // Each forward step clears UserCanGoForward, so the new page starts with forward
            // movement blocked in the view model.
            moViewmodel.UserCanGoForward = false;
            mbRegionalVisible = true;
            moViewmodel.Regional = true;
            mbNextVisible = true;
            moViewmodel.Next = true;
            mbPreviousVisible = true;
            moViewmodel.Previous = true;

            mbAdministrationModeVisible = false;
            moViewmodel.AdministrationMode = false;
            mbDateTimeVisible = false;
            moViewmodel.DateTime = false;
            mbUnitsVisible = false;
            moViewmodel.Units = false;
            mbFinishVisible = false;
            moViewmodel.Finish = false;
        }
        else if (mbRegionalVisible == true)
        {
            moViewmodel.UserCanGoForward = false;
            mbDateTimeVisible = true;
            moViewmodel.DateTime = true;
            mbNextVisible = true;
            moViewmodel.Next = true;
            mbPreviousVisible = true;
            moViewmodel.Previous = true;

            mbRegionalVisible = false;
            moViewmodel.Regional = false;
            mbAdministrationModeVisible = false;
            moViewmodel.AdministrationMode = false;
            mbUnitsVisible = false;
            moViewmodel.Units = false;
            mbFinishVisible = false;
            moViewmodel.Finish = false;
        }
        else if (mbDateTimeVisible == true)
        {
            moViewmodel.UserCanGoForward = false;
            mbUnitsVisible = true;
            moViewmodel.Units = true;
            mbPreviousVisible = true;
            moViewmodel.Previous = true;
            // Reaching units, the last page, swaps Next for Finish.
            mbFinishVisible = true;
            moViewmodel.Finish = true;

            mbRegionalVisible = false;
            moViewmodel.Regional = false;
            mbAdministrationModeVisible = false;
            moViewmodel.AdministrationMode = false;
            mbDateTimeVisible = false;
            moViewmodel.DateTime = false;
            mbNextVisible = false;
            moViewmodel.Next = false;
        }
    }

    private void btnBack_Click(object sender, RoutedEventArgs e)
    {
        // Every Back click sets UserCanGoForward true, so the page returned to allows moving
        // forward at once.
        moViewmodel.UserCanGoForward = true;
        if (mbUnitsVisible == true)
        {
            mbDateTimeVisible = true;
            moViewmodel.DateTime = true;
            mbNextVisible = true;
            moViewmodel.Next = true;
            mbPreviousVisible = true;
            moViewmodel.Previous = true;

            mbUnitsVisible = false;
            moViewmodel.Units = false;
            mbRegionalVisible = false;
            moViewmodel.Regional = false;
            mbAdministrationModeVisible = false;
            moViewmodel.AdministrationMode = false;
            mbFinishVisible = false;
            moViewmodel.Finish = false;
        }
        else if (mbDateTimeVisible == true)
        {
            mbRegionalVisible = true;
            moViewmodel.Regional = true;
            mbNextVisible = true;
            moViewmodel.Next = true;
            mbPreviousVisible = true;
            moViewmodel.Previous = true;

            mbDateTimeVisible = false;
            moViewmodel.DateTime = false;
            mbUnitsVisible = false;
            moViewmodel.Units = false;
            mbAdministrationModeVisible = false;
            moViewmodel.AdministrationMode = false;
            mbFinishVisible = false;
            moViewmodel.Finish = false;
        }
        else if (mbRegionalVisible == true)
        {
            // Going back to the first page hides Previous; on that page no branch matches and Back
            // does nothing.
            mbAdministrationModeVisible = true;
            moViewmodel.AdministrationMode = true;
            mbNextVisible = true;
            moViewmodel.Next = true;

            mbRegionalVisible = false;
            moViewmodel.Regional = false;
            mbDateTimeVisible = false;
            moViewmodel.DateTime = false;
            mbUnitsVisible = false;
            moViewmodel.Units = false;
            mbPreviousVisible = false;
            moViewmodel.Previous = false;
            mbFinishVisible = false;
            moViewmodel.Finish = false;
        }
    }

    private void btnFinish_Click(object sender, RoutedEventArgs e)
    {
        // DialogResult is left unset, so ShowDialog returns false here just as on Close; Result is
        // what carries the outcome.
        Result = true;
        Close();
    }

    #endregion

    private void btnClose_Clicked(object sender, RoutedEventArgs e)
    {
        Result = false;

        Close();
        Application.Current.Shutdown();
        // for the case, that another window is active, the 
        // application will not be completely closed
        // Use environment.exit here
        Environment.Exit(0);
    }

    #endregion
}
