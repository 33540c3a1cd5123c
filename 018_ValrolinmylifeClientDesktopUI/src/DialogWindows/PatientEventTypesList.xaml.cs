/*
 * Window that lists patient event types and is driven by a cPatientEventTypes view model picked up
 * through DataContextChanged. When the view model raises ManagePatientEventTypeRequestEvent, this
 * window opens a modal ManagePatientEventType dialog over OpenDialogBorder. It closes that dialog
 * when the edit view model reports a close request or a modification. Image selection runs through
 * an OpenFileDialog, and the chosen path is handed to the edit view model. Return asks the list
 * view model to close the window.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Win32;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
using Graphics = System.Drawing.Graphics;
using Application = System.Windows.Application;

namespace Valrolin.mylife.Client.DesktopUI.DialogWindows;

/// <summary>
///     Interaction logic for PatientEventTypesList.xaml
/// </summary>
public partial class PatientEventTypesList : Window
{
    #region dll imports

    [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = false)]
    private static extern IntPtr GetActiveWindow();

    #endregion

    /// <summary>
    /// Holds the most recently opened edit dialog so the close and add-image handlers can reach it
    /// and its data context.
    /// </summary>
    private ManagePatientEventType? moManageEventTypeWindow;

    /// <summary>
    /// Cached list view model, set and cleared in the DataContextChanged handler. The
    /// null-forgiving uses assume a data context has been assigned.
    /// </summary>
    private cPatientEventTypes? moPatientEventTypesVM;



    public PatientEventTypesList()
    {
        InitializeComponent();

        // Set Owner window in multi monitor environment 
        try
        {
            var activeWindow = GetActiveWindow();
            Owner = Application.Current.Windows.OfType<Window>()
                .SingleOrDefault(window => new WindowInteropHelper(window).Handle == activeWindow);
        }
        catch (Exception)
        {
            // ignored
        }

        // The data context is assigned after construction, so wiring to the view model happens in
        // this handler rather than here.
        DataContextChanged += PatientEventTypesList_DataContextChanged;
    }

    /// <summary>
    ///     Handles the doubleclick event on the patientEvents
    /// </summary>
    private void PatientEventTypeListRow_OnDoubleClickHandler(object sender, MouseButtonEventArgs e)
    {
        moPatientEventTypesVM!.EditSelectedEventType();
    }

    /// <summary>
    ///     Handles the close window request.
    /// </summary>
    private void OnCloseWindowRequest(object? sender, EventArgs e)
    {
        // Both CloseRequestEvent and PatientEventTypeModifiedEvent route here, so saving a change
        // also closes the dialog.
        moManageEventTypeWindow!.Close();
    }

    /// <summary>
    ///     Handles the Manage Patient Event Type Property Changed Event
    /// </summary>
    private void OnManagePatientEventTypeRequestEvent(object? sender, cManagePatientEventType managePatientEventType)
    {
        moManageEventTypeWindow = new ManagePatientEventType();
        moManageEventTypeWindow.DataContext = managePatientEventType;
        managePatientEventType.CloseRequestEvent += OnCloseWindowRequest;
        managePatientEventType.PatientEventTypeModifiedEvent += OnCloseWindowRequest;
        managePatientEventType.AddImageRequestEvent += OnAddImageRequestEvent;

        // The position must be set before ShowDialog, while the window is not yet shown.
        SetPosition(moManageEventTypeWindow);

        // Blocks until the dialog closes, so the request event's raiser waits for the edit to
        // finish.
        moManageEventTypeWindow.ShowDialog();
    }

    /// <summary>
    ///     Open the dialog to select the Image
    /// </summary>
    private void OnAddImageRequestEvent(object? sender, EventArgs e)
    {
        var fileDialog = new OpenFileDialog();
        // The filter is a display label and a pattern list separated by "|". The same extensions
        // appear in both parts.
        fileDialog.Filter = Core.AppLanguage.MylifeTranslationDesigner.GetString("ImageFile") + @"(*.jpg;*.png;*.bmp;*.gif;*.tiff)" +
                            @"|" + @"*.jpg;*.png;*.bmp;*.gif;*.tiff";
        var result = fileDialog.ShowDialog();
        // ShowDialog returns a nullable bool. Only true means a file was chosen; cancel leaves the
        // icon unchanged.
        if (result == true)
        {
            ((cManagePatientEventType)moManageEventTypeWindow!.DataContext)
                .AssignIconToEventType(fileDialog.FileName);
        }
    }

    /// <summary>
    ///     Move the Window around using the title bar
    ///     Only when left mouse button is pressed
    /// </summary>
    private void PatientEventTypesList_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        if(e.ChangedButton != MouseButton.Left) return;
        if (e.ButtonState == MouseButtonState.Pressed)
        {
            DragMove();
        }
    }

    /// <summary>
    ///     Places the given window at the screen position of the dialog border
    /// </summary>
    private void SetPosition(Window poWindow)
    {
        // PointToScreen yields physical pixels, while Left and Top take device-independent units.
        // Dividing by DPI/96 converts between them: at 144 DPI the factor is 1.5, so a screen X of
        // 300 becomes Left 200.
        Point point = OpenDialogBorder.PointToScreen(new Point(0, 0));
        var mainProcessHandle = Process.GetCurrentProcess().MainWindowHandle;
        // DPI is read from the process's main window, so the result assumes the border's monitor
        // uses the same scaling.
        var graphics = Graphics.FromHwnd(mainProcessHandle);
        var dpiXFactor = graphics.DpiX / 96f;
        var dpiYFactor = graphics.DpiY / 96f;

        poWindow.Left = point.X / dpiXFactor;
        poWindow.Top = point.Y / dpiYFactor;
    }

    /// <summary>
    ///     Handles the DataContextChanged Event
    /// </summary>
    private void PatientEventTypesList_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) 
    {
        if (DataContext == null)
        {
            // Nothing was attached yet, so there is nothing to detach.
            if (moPatientEventTypesVM == null)
            {
                return;
            }

            moPatientEventTypesVM.ManagePatientEventTypeRequestEvent -=
                OnManagePatientEventTypeRequestEvent;
            // Clearing the delegate stops the view model from returning this window after it is
            // detached.
            moPatientEventTypesVM.GetViewWindow = null;
            moPatientEventTypesVM = null;
        }
        else
        {
            // The cast throws InvalidCastException if the data context is any other type.
            moPatientEventTypesVM = (cPatientEventTypes)DataContext;
            // Lets the view model reach this window when it needs it.
            moPatientEventTypesVM.GetViewWindow = () => this;

            moPatientEventTypesVM.ManagePatientEventTypeRequestEvent +=
                OnManagePatientEventTypeRequestEvent;
        }
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            var viewModel = DataContext as cPatientEventTypes;
            // The null-conditional makes Return a no-op when the data context is not a
            // cPatientEventTypes.
            viewModel?.CloseWindowAction();
        }
    }
}
