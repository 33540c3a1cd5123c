/*
 * Drives the desktop client's startup and shutdown. It picks branded resources and a splash
 * screen, copies first-run resource files into local app data and runs the startup objects. It
 * then either handles a command-line mode or continues normal startup. Normal startup registers
 * TextBox class handlers, hooks unhandled-exception logging, initializes the startup and cleanup
 * object and calls the bootstrapper's Run, which builds the container that every later
 * ServiceLocator lookup needs. The uninstall, demo-data and test-data switches do their one task
 * and shut down, while any other first argument is parsed as a protocol URI. On exit the main
 * window synchronizes the patient before cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using CommonServiceLocator;
using Valrolin.mylife.Client.CommonUI.Controls;
using Valrolin.mylife.Client.CommonUI.Dialogs;
using Valrolin.mylife.Client.CommonUI.Models;
using Valrolin.mylife.Client.DesktopUI.Code;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Startup;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.CommonUIResources;
using Button = System.Windows.Controls.Button;
using ListView = System.Windows.Controls.ListView;

using Valrolin.mylife.Client.CommonUI.DesignTimeData;
using System.IO;
using System.Windows.Documents;
using Valrolin.mylife.Core.ToggleSwitch;

namespace Valrolin.mylife.Client.DesktopUI
{
    /// <summary>
    ///     Interaction logic for App.xaml.
    /// </summary>
    public partial class App
    {
        #region Override

        /// <summary>
        /// Chooses one of two resource dictionaries and splash images from the brand toggle, then
        /// prepares user settings before showing the splash and merging the dictionary into the
        /// application's resources.
        /// </summary>
        private void InitializeUIResources()
        {
            ResourceDictionary uiResources = new ResourceDictionary();
            SplashScreen splashScreen = null;

            if (cToggleSwitchService.Instance.IsNonMylifeBrand)
            {
                uiResources.Source = new Uri("Resources/Regional/ValrolinBrand.xaml", UriKind.Relative);
                splashScreen = new SplashScreen("LocalImages/ValrolinSplashScreen.png");
            }
            else
            {
                uiResources.Source = new Uri("Resources/Regional/MylifeBrand.xaml", UriKind.Relative);
                splashScreen = new SplashScreen("LocalImages/mylifeSplashScreen.png");
            }
            
            // User settings are copied before the splash appears; a failure there is logged inside
            // InitializeUserSettings and does not stop startup.
            InitializeUserSettings();
            // Show(true, true) makes the splash close by itself once the application has loaded
            // and keeps it above other windows.
            splashScreen.Show(true, true);
            Current.Resources.MergedDictionaries.Add(uiResources);
        }

        /// <summary>
        /// The order of steps matters here, because everything from Run onward resolves services
        /// through the locator that Run installs.
        /// </summary>
        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            InitializeUIResources();
            // Only the constructors run here and the locals are not used afterwards; any failure
            // is rethrown wrapped, with the original kept as inner exception, which aborts the
            // rest of this handler.
            try
            {
                cFileOperations oFileOperations = new cFileOperations(ePlatform.Desktop);
                cStartup oStartup = new cStartup();
                cSyncManager oSySync = new cSyncManager(new cWaitingForSyncOnline());
            }
            catch (Exception error)
            {
                throw new Exception("Can not init the Startup Object Classess: ", error);
            }

            // Uninstall mode needs exactly one argument equal to "/uninstall" under case-sensitive
            // ordinal comparison; for example "/Uninstall" does not match and goes on to the
            // protocol parsing below.
            if (e.Args.Length == 1 && "/uninstall".Equals(e.Args[0]))
            {
                //Uninstall step 1: Delete myLife local folder in %LocalAppData%\Valrolin .
                //this punk is here because when the MSI asks myLife to unstall, there is a file left in the folder.

                try
                {
                    // Empties the vendor folder under LOCALAPPDATA, files first and then each
                    // subdirectory recursively; the folder itself is kept, and the first error
                    // stops the remaining deletions.
                    DirectoryInfo Dirinfo = new DirectoryInfo(Environment.GetEnvironmentVariable("LOCALAPPDATA") + @"\Valrolin\");

                    foreach (FileInfo File in Dirinfo.GetFiles())
                    {
                        File.Delete();
                    }

                    foreach (DirectoryInfo SubDirectory in Dirinfo.GetDirectories())
                    {
                        SubDirectory.Delete(true);
                    }
                }
                catch (Exception ex)
                {
                    // On a deletion error a startup and cleanup object is built and initialized
                    // before anything is logged.
                    cApplicationStartupAndCleanup loUninstallStartupAndCleanup = new cApplicationStartupAndCleanup(new cTempFileDeletionService(),
                                                                                                             new cDesktopApplicationService(
                                                                                                                 new cTempFileDeletionService()),
                                                                                                             new cDesktopApplicationSettings(
                                                                                                                 new cDesktopApplicationService(
                                                                                                                     new cTempFileDeletionService())));

                    loUninstallStartupAndCleanup.Initialize();

                    string lsExMessage = ex.Message;

                    // The logged text is the exception message, with the inner exception's stack
                    // trace appended when an inner exception exists.
                    if (ex.InnerException != null)
                    {
                        lsExMessage += "\r\n" + ex.InnerException.StackTrace;
                    }

                    aLogger.LogException(ex.GetType(), ex, lsExMessage);
                }

                // Environment.Exit ends the process at once, so nothing below runs in uninstall
                // mode, whether or not the deletion succeeded.
                Application.Current.Shutdown();
                Environment.Exit(0);
            }

            // patches for Search textbox when select all texts only when a mouse button is previously pressed
            EventManager.RegisterClassHandler(typeof(TextBox),
                                              UIElement.PreviewMouseLeftButtonDownEvent,
                                              new MouseButtonEventHandler(SelectivelyIgnoreMouseButton));

            // Class handlers apply to every TextBox in the application: gaining keyboard focus or
            // a double click selects all text, while the preview mouse-down handler above keeps a
            // first click from replacing that selection with a caret.
            EventManager.RegisterClassHandler(typeof(TextBox),
                                              UIElement.GotKeyboardFocusEvent,
                                              new RoutedEventHandler(SelectAllText));

            EventManager.RegisterClassHandler(typeof(TextBox),
                                              Control.MouseDoubleClickEvent,
                                              new RoutedEventHandler(SelectAllText));

            // Registered after the uninstall branch, so exceptions raised there are not routed to
            // this handler.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // One temp-file deletion service and one execution context are shared by the startup
            // object and its settings; the instance that App_OnExit cleans up is resolved from the
            // container built by Run, not this local one.
            cTempFileDeletionService loDeletion = new cTempFileDeletionService();
            var loExecutionContext = new cDesktopApplicationService(loDeletion);
            var loAppStartupAndCleanup = new cApplicationStartupAndCleanup(loDeletion, loExecutionContext, new cDesktopApplicationSettings(loExecutionContext));
            loAppStartupAndCleanup.Initialize();

            aLogger.LogDebug(this, "Startup Initiatisation finished successfully.");

            // Run must come before any ServiceLocator.Current use below and in App_OnExit, since
            // it installs the locator provider.
            cBootStrapper.Instance.Run();

            aLogger.LogDebug(this, "Bootstrapper Instance was run.");

            if (e.Args.Length > 0)
            {
                // Demo mode generates example patients, puts the returned CGM patient IDs on the
                // clipboard and shows instructions before shutting down.
                if ("/demodata".Equals(e.Args[0]))
                {
                    //user requested to create example users
                    List<String> loCGMPatients = new cExamplePatientGenerator(ServiceLocator.Current.GetInstance<IPatientService>(),
                                                                              ServiceLocator.Current.GetInstance<iDeviceService>(), 
                                                                              ServiceLocator.Current.GetInstance<iEventService>(),
                                                                              ServiceLocator.Current.GetInstance<IPatientSelector>()).GenerateExamplePatients();

                    string lsCmdFilename = "Import-example-data-dexcom-clarity.sql";
                    string lsMessage = "4 Demo patients have been created." + Environment.NewLine
                                                                            + Environment.NewLine
                                                                            + "The '" + lsCmdFilename + "' script must be run on the database," + Environment.NewLine
                                                                            + "once for every CGM patient, in order to assign the CGM sample data to the patient," + Environment.NewLine
                                                                            + "by replacing the patient ID in the script with each of the CGM patient IDs." + Environment.NewLine
                                                                            + Environment.NewLine
                                                                            + "The CGM patient IDs have been copied to your clipboard, separated by spaces." + Environment.NewLine
                                                                            + Environment.NewLine
                                                                            + "Patient administration must be enabled! Program will close now.";

                    // Each ID is followed by one space, so IDs "12" and "34" give "12 34 ".
                    string lsCGMPatientsClipboardString = string.Empty;
                    foreach (string lsCGMPatient in loCGMPatients)
                    {
                        lsCGMPatientsClipboardString += lsCGMPatient + " ";
                    }

                    System.Windows.Clipboard.SetText(lsCGMPatientsClipboardString);

                    MessageDialog messageDialog = new MessageDialog("Demo data generated", lsMessage, false, TypeOfMessage.Information);
                    messageDialog.ShowDialog();
                    Application.Current.Shutdown();
                }

                // Test mode creates patient data through GeneratePatient and reports it in a
                // dialog before shutting down.
                if ("/testdata".Equals(e.Args[0]))
                {
                    // Just create partial complete Patient for Testings
                    new cExamplePatientGenerator(ServiceLocator.Current.GetInstance<IPatientService>(),
                                                                              ServiceLocator.Current.GetInstance<iDeviceService>(),
                                                                              ServiceLocator.Current.GetInstance<iEventService>(),
                                                                              ServiceLocator.Current.GetInstance<IPatientSelector>()).GeneratePatient();

                    MessageDialog loMessage = new MessageDialog("Test data generated", "Testaccount was created. Program will close now", false, TypeOfMessage.Information);
                    loMessage.ShowDialog();
                    Application.Current.Shutdown();
                }

                // someone double clicked a URI
                try
                {
                    // The first argument is parsed as a protocol URI and stored as a startup
                    // parameter; parse failures are only logged, so startup continues normally.
                    cMylifeProtocolParser.SetStartupParameter(cMylifeProtocolParser.parseParameter(e.Args[0].ToString()));
                    aLogger.LogInfo(this, e.Args[0].ToString());
                }
                catch (Exception Ex)
                {
                    aLogger.LogException(this, Ex);
                }
            }


        
            aLogger.LogDebug(this, "App_OnStartup has finished.");
        }
        

        /// <summary>
        /// Walks up the visual tree from the clicked element to the enclosing TextBox. When that
        /// box is not yet focused, it takes focus and the click is marked handled, so the TextBox
        /// does not move the caret and undo the select-all raised by GotKeyboardFocus. A click on
        /// an already focused box passes through unchanged.
        /// </summary>
        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // A source that is not a UIElement, such as a content element, gives null, and then
            // nothing is done.
            DependencyObject dependencyObject = e.OriginalSource as UIElement;

            // Find the containing TextBox control for mouse down events ...
            while (dependencyObject != null && !(dependencyObject is TextBox))
            {
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }

            if (dependencyObject != null)
            {
                TextBox loTextBox = (TextBox) dependencyObject;

                if (!loTextBox.IsKeyboardFocusWithin)
                {
                    // If the control does not have focus then set the focus to the control and 
                    // ignore the event
                    loTextBox.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Shared by the keyboard-focus and double-click handlers; it acts only when the event
        /// originated on a TextBox itself.
        /// </summary>
        private void SelectAllText(object sender, RoutedEventArgs e)
        {
            TextBox loTextBox = e.OriginalSource as TextBox;

            if (loTextBox != null)
            {
                loTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Patient synchronization runs before cleanup, and both objects come from the container,
        /// so this relies on Run having completed.
        /// </summary>
        private void App_OnExit(object poSender, ExitEventArgs poArgs)
        {
            cBootStrapper.Instance.MainWindow.SynchronizePatient();
            cBootStrapper.Instance.ApplicationStartupAndCleanup.CleanUp();
        }

        /// <summary>
        /// Only logs; e.Handled stays false, so WPF's default handling of the exception still
        /// follows.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            aLogger.LogError(this, "Application_DispatcherUnhandledException occurred!");
            aLogger.LogException(sender, e.Exception);
        }


        /// <summary>
        /// ExceptionObject is typed object, so three cases are logged separately: null, an
        /// Exception with its details, or any other thrown value with its type name and text.
        /// </summary>
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            aLogger.LogError(this, "CurrentDomain_UnhandledException occurred!");

            if (e.ExceptionObject == null)
            {
                aLogger.LogError(sender, "unknown Exception");
            }
            else if (e.ExceptionObject is Exception)
            {
                aLogger.LogException(sender, e.ExceptionObject as Exception);
            }
            else
            {
                aLogger.LogError(sender, "Non-Exception was thrown: "+Environment.NewLine+e.ExceptionObject.GetType().FullName + Environment.NewLine + e.ExceptionObject.ToString());
            }
        }

        /// <summary>
        /// Copies the shipped per-brand resource folder from the executable's directory into local
        /// app data on first run only. An existing user folder means nothing is copied, so files
        /// already there are never refreshed. Errors are logged and swallowed.
        /// </summary>
        private void InitializeUserSettings()
        {
            string lsProductFolder = cToggleSwitchService.Instance.IsNonMylifeBrand ? @"\Valrolin Software" : @"\mylife Software";

            string ptUserPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + lsProductFolder;

            try
            {
                if (Directory.Exists(ptUserPath))
                { return; }

                // This depends on the executable's location, not on the current working directory.
                // If the source folder is missing, no user folder is created.
                string ptResourcesPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + lsProductFolder;

                // The resources path was built after trimming BaseDirectory's trailing backslash,
                // because the product folder begins with one: "C:\App\" becomes "C:\App" plus the
                // folder, with no doubled separator.
                if (!Directory.Exists(ptResourcesPath))
                { return; }

                Directory.CreateDirectory(ptUserPath);

                CopyResourceFiles(ptResourcesPath, ptUserPath);
            }
            catch (Exception e)
            {
                aLogger.LogException(this, e);
            }
        }

        /// <summary>
        /// Recursively copies a folder's files, then its subfolders, creating each target folder
        /// first. CopyTo with overwrite false throws when a target file exists, and the exception
        /// reaches the catch in InitializeUserSettings, leaving the copy partial.
        /// </summary>
        private void CopyResourceFiles(string ptResourcePath, string ptUserPath)
        {
            if (!Directory.Exists(ptUserPath))
            { Directory.CreateDirectory(ptUserPath); }

            DirectoryInfo di = new DirectoryInfo(ptResourcePath);

            DirectoryInfo[] Dirs = di.GetDirectories();

            foreach (System.IO.FileInfo file in di.GetFiles())
            {
                string targetFilePath = Path.Combine(ptUserPath, file.Name);
                file.CopyTo(targetFilePath, false);
            }

            foreach (DirectoryInfo childDir in Dirs)
            {
               string targetSubPath = Path.Combine(ptUserPath, childDir.Name);
               CopyResourceFiles(childDir.FullName, targetSubPath); 
            }
        }

        #endregion
    }
}
