using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CommonServiceLocator;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.SortingComparer;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.CommonUI.Controls
{
    /// <summary>
    /// Interaction logic for Autocompletetextbox.xaml
    /// </summary>
    public partial class AutoCompleteTextBox : UserControl, global::System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Number of recently selected patients listed when the box is empty in prompt mode;
        /// defaults to 10.
        /// </summary>
        public static readonly DependencyProperty CountOfShownPatientsProperty =
            DependencyProperty.Register("CountOfShownPatients", typeof(int), typeof(AutoCompleteTextBox), new FrameworkPropertyMetadata(10, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// This is the GUID from the Patient which was found with the entered String
        /// </summary>
        public static readonly DependencyProperty FoundPatientGuidProperty =
                DependencyProperty.Register("FoundPatientGuid", typeof(Guid), typeof(AutoCompleteTextBox), new FrameworkPropertyMetadata(Guid.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// This is the Service to get the Patients of the last inputet String and the Count of the last used Patients
        /// </summary>
        public static readonly DependencyProperty PatientServiceProperty =
                DependencyProperty.Register("PatientService", typeof(iUIPatientService), typeof(AutoCompleteTextBox));

        /// <summary>
        /// This Bool is for the Property of the AutoCompleteTextBox after inputet like a SearchField due to Feedback
        /// </summary>
        public static readonly DependencyProperty AlwaysShowPromptProperty =
                DependencyProperty.Register("AlwaysShowPrompt", typeof(bool), typeof(AutoCompleteTextBox));

        /// <summary>
        /// This property is to have afterwards the possiblility to set a Patient in the AutoCompleteBox
        /// </summary>
        public static readonly DependencyProperty PreSetNameInAutoCompleteBoxPatientProperty =
                DependencyProperty.Register("PreSetNameInAutoCompleteBox", typeof(cPatientPresenter), typeof(AutoCompleteTextBox), new PropertyMetadata(null, OnInitAutoCompleteBoxWithPatientChanged));

        /// <summary>
        /// Property, just for the Filled on Load, afterwards have to set as for a normal patient in the AutoCompleteBox
        /// </summary>
        public cPatientPresenter PreSetNameInAutoCompleteBox
        {
            get
            {
                return (cPatientPresenter)GetValue(PreSetNameInAutoCompleteBoxPatientProperty);
            }
            set
            {
                SetValue(PreSetNameInAutoCompleteBoxPatientProperty, value);
            }
        }

        /// <summary>
        /// This Event will Filled the Values in the NewValue
        /// </summary>
        /// <param name="d">Dependency which is calling</param>
        /// <param name="e">EventArgs of the careling</param>
        private static void OnInitAutoCompleteBoxWithPatientChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only this control registers the property, so the cast is expected to succeed.
            AutoCompleteTextBox loAutoCompleteTextBox = d as AutoCompleteTextBox;

            if (e.NewValue != null)
            {
                cPatientPresenter loPatientPresenter = e.NewValue as cPatientPresenter;
                // The full name serves as both search term and result, so the box shows the preset
                // patient as if chosen from the list.
                loAutoCompleteTextBox.SelectedItem = new cSearchResult<cPatientPresenter>(loPatientPresenter, loPatientPresenter.PatientFullName, loPatientPresenter.PatientFullName);
            }
        }

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// This is the selected search result of the AutoComplete List
        /// </summary>
        private cSearchResult<cPatientPresenter> mtSelectedItem;
        public cSearchResult<cPatientPresenter> SelectedItem
        {
            get
            {
                return this.mtSelectedItem;
            }
            set
            {
                // Null is ignored so clearing the list selection keeps the chosen patient and its
                // Guid.
                if (value != null)
                {
                    this.mtSelectedItem = value;
                    this.IsButtonXVisible = false;
                    // Setting the text raises TextChanged, which resets FoundPatientGuid to empty;
                    // the next line then sets it again, so this order must be kept.
                    this.DisplayedText = mtSelectedItem.DataModel.PatientFullName;
                    this.FoundPatientGuid = mtSelectedItem.DataModel.Patient.Id;
                    this.NotifyPropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// This is the Patient of the selected Entry of the AutoComplete List
        /// not need to have sorted
        /// </summary>
        private cPositionModel<cSearchResult<cPatientPresenter>> moSelectedPatientPresenter;

        /// <summary>
        /// This Bool is if the clear Button is visible or not
        /// </summary>
        private bool mbIsButtonXVisible;

        /// <summary>
        /// This is the String from the Patient which was found with the entered String
        /// </summary>
        private string mtDisplayedText;

        /// <summary>
        /// This Bool is if the AutoComplete List is Open or not
        /// </summary>
        private bool mbIsPopupOpen;

        /// <summary>
        /// This sorted Collection are alle finded Patients from the Input of SearchString
        /// </summary>
        private cModelSorter<cSearchResult<cPatientPresenter>> mcolAutoComplete;

        /// <summary>
        /// This is a Timer to get only the SearchString and not all of them between the Time.
        /// </summary>
        private DispatcherTimer moTimer;

        /// <summary>
        /// This Collection are alle finded Patients from the Input of SearchString
        /// </summary>
        private ObservableCollection<cSearchResult<cPatientPresenter>> moAutoCompleteCollection;

        public AutoCompleteTextBox()
        {
            // Created before InitializeComponent so bindings never see a null collection.
            moAutoCompleteCollection = new ObservableCollection<cSearchResult<cPatientPresenter>>();
            InitializeComponent();

            IsPopupOpen = false;
            mtDisplayedText = string.Empty;
            // Each panel binds to the control itself, not to the inherited DataContext of the
            // host.
            StackPanelAutoComplete.DataContext = this;
            StackPanelAutoCompletePopup.DataContext = this;
            LostFocus += AutoCompleteTextBox_LostFocus;
        }

        private void AutoCompleteTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Typed text that never led to a chosen patient is cleared on leaving, so the box
            // never shows a name without a Guid.
            if (this.FoundPatientGuid == Guid.Empty)
            {
                this.txtAutoComplete.Text = string.Empty;
            }
        }

        public cModelSorter<cSearchResult<cPatientPresenter>> AutoComplete
        {
            get
            {
                return this.mcolAutoComplete;
            }
            set
            {
                this.mcolAutoComplete = value;
                this.NotifyPropertyChanged("AutoComplete");
            }
        }

        /// <summary>
        /// Eigenschaft, das in die AutoCompleteBox aktuell im Fokus ist
        /// </summary>
        public cPositionModel<cSearchResult<cPatientPresenter>> SelectedPatientPresenter
        {
            get
            {
                return this.moSelectedPatientPresenter;
            }
            set
            {
                // Null is ignored so a cleared ListBox selection leaves the current patient in
                // place.
                if (value != null)
                {
                    this.moSelectedPatientPresenter = value;
                    this.SelectedItem = moSelectedPatientPresenter.Model;
                    this.NotifyPropertyChanged("SelectedPatientPresenter");
                }
            }
        }

        public Guid FoundPatientGuid
        {
            get
            {
                return (Guid)GetValue(FoundPatientGuidProperty);
            }
            set
            {
                SetValue(FoundPatientGuidProperty, value);
            }
        }

        public int CountOfShownPatients
        {
            get
            {
                return (int)GetValue(CountOfShownPatientsProperty);
            }
            set
            {
                SetValue(CountOfShownPatientsProperty, value);
            }
        }

        public iUIPatientService PatientService
        {
            get
            {
                return (iUIPatientService)GetValue(PatientServiceProperty);
            }
            set
            {
                SetValue(PatientServiceProperty, value);
            }
        }

        public bool AlwaysShowPrompt
        {
            get
            {
                return (bool)GetValue(AlwaysShowPromptProperty);
            }
            set
            {
                SetValue(AlwaysShowPromptProperty, value);
            }
        }

        /// <summary>
        /// This String is the String which filled the AutoCompleteBox
        /// </summary>
        public string DisplayedText
        {
            get
            {
                return this.mtDisplayedText;
            }
            set
            {
                this.mtDisplayedText = value;
                this.NotifyPropertyChanged("DisplayedText");
            }
        }

        /// <summary>
        /// This Bool is if the clear Button is visible or not
        /// </summary>
        public bool IsButtonXVisible
        {
            get
            {
                return this.mbIsButtonXVisible;
            }
            set
            {
                this.mbIsButtonXVisible = value;
                this.NotifyPropertyChanged("IsButtonXVisible");
            }
        }

        /// <summary>
        /// This Bool is if the AutoComplete List is Open or not
        /// </summary>
        public bool IsPopupOpen
        {
            get
            {
                return this.mbIsPopupOpen;
            }
            set
            {
                this.mbIsPopupOpen = value;
                this.NotifyPropertyChanged("IsPopupOpen");
            }
        }

        /// <summary>
        /// This Collection are alle finded Patients from the Input of SearchString
        /// </summary>
        public ObservableCollection<cSearchResult<cPatientPresenter>> AutoCompleteCollection
        {
            get
            {
                return this.moAutoCompleteCollection;
            }
            set
            {
                this.moAutoCompleteCollection = value;
                this.NotifyPropertyChanged("AutoCompleteCollection");
            }
        }

        #region private

        /// <summary>
        /// This Method filter all in- and outside Patients who fits with the String of the AutCompleteBox
        /// </summary>
        /// <param name="ptInput">this String is the SearchString</param>
        private void FilterAutoComplete(string ptInput)
        {
            // Existing results are emptied first, so every early return below leaves an empty
            // list.
            this.AutoCompleteCollection.Clear();

            // Check, wenn gleicher Wert dann verlassen
            if (this.SelectedItem != null && ptInput == this.SelectedItem.DataModel.PatientFullName)
            {
                return;
            }

            if (PatientService != null)
            {
                // Empty input in prompt mode shows recent patients instead of search results.
                if (string.IsNullOrWhiteSpace(ptInput) && AlwaysShowPrompt == true)
                {
                    ShowDefaultPatientList();
                    IsButtonXVisible = true;
                    return;
                }
                else if (string.IsNullOrWhiteSpace(ptInput) && AlwaysShowPrompt == false)
                {
                    // Empty input in popup mode closes the list and hides the clear button.
                    this.IsPopupOpen = false;
                    this.IsButtonXVisible = false;
                    return;
                }
                
                cPatientPresenter[] patients = PatientService.FindPatientsBy(ptInput);
                if (patients.Any())
                {
                    var results = patients.Select(output => new cSearchResult<cPatientPresenter>(output, ptInput, output.PatientFullName));
                    this.AutoCompleteCollection = new ObservableCollection<cSearchResult<cPatientPresenter>>(results);
                }
                else
                {
                    this.AutoCompleteCollection = new ObservableCollection<cSearchResult<cPatientPresenter>>();
                }

                // The popup opens only when there are results; in prompt mode the list panel is
                // always visible.
                if (this.AlwaysShowPrompt == false)
                {
                    if (this.AutoCompleteCollection.Count > 0)
                    {
                        this.IsPopupOpen = true;
                        this.IsButtonXVisible = true;
                    }
                }

                // The sorter keeps the service's order, since no sorting comparer is given.
                AutoComplete = new cModelSorter<cSearchResult<cPatientPresenter>>(this.AutoCompleteCollection, new cNoSortingComparer());
            }
        }

        /// <summary>
        /// This Method is to find right entrys after TextBox Inputs
        /// it si necessarry to check also smaller inputs
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="poEventArgs"> </param>
        private void txtAutoComplete_TextChanged(object sender, TextChangedEventArgs poEventArgs)
        {
            // Any edit drops the previously found patient until a new one is picked.
            if (FoundPatientGuid != Guid.Empty)
            {
                this.FoundPatientGuid = Guid.Empty;
            }
            if (moTimer == null)
            {
                moTimer = new DispatcherTimer();
                // Typing resets a 500 ms delay, so only the text present after a 500 ms pause is
                // searched, e.g. typing "Mül" quickly gives one search, not three.
                moTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                moTimer.Tick += (poTimer, pArgs) =>
                {
                    // The timer is dropped on tick so the next keystroke builds a fresh one.
                    moTimer?.Stop();
                    moTimer = null;
                    // The text is read when the timer fires, not when the key was pressed, so the
                    // search uses the latest input.
                    FilterAutoComplete((sender as TextBox).Text);
                };
            }
            if (moTimer != null)
            {
                // Stopping then starting restarts the full interval from this keystroke.
                moTimer.Stop();
            }
            if (moTimer != null)
            {
                moTimer.Start();
            }
        }

        /// <summary>
        /// Click-Handler for the clear Text Button
        /// </summary>
        /// <param name="poSender">The sender.</param>
        /// <param name="poRoutedEventArgs">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnClearTextBox_Click(object poSender, RoutedEventArgs poRoutedEventArgs)
        {
            // Both boxes share DisplayedText, but each is cleared so the TextChanged of each runs.
            this.txtAutoComplete.Text = string.Empty;
            tbAutoComplete.Text = string.Empty;
        }
        /// <summary>
        /// Notifies a value has changed
        /// </summary>
        /// <param name="propertyName">Name of the changed property</param>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this,
                                new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public void ShowDefaultPatientList()
        {
            if (this.AlwaysShowPrompt && PatientService != null)
            {
                // A negative count is only logged; the cast below still runs.
                if (CountOfShownPatients < 0)
                {
                    aLogger.LogException(this, new ArgumentOutOfRangeException("CountOfShownPatients can't be lover then 0"));
                }

                // Casting a negative int to uint wraps to a very large count, e.g. -1 becomes
                // 4294967295.
                var patients = PatientService.GetLastXSelectedPatients((uint)CountOfShownPatients);

                if (patients.Any())
                {
                    // The current text is kept as search term; the list shows each patient's full
                    // name.
                    var results = patients.Select(loOutputPatient => new cSearchResult<cPatientPresenter>(loOutputPatient, DisplayedText, loOutputPatient.PatientFullName));
                    this.AutoCompleteCollection = new ObservableCollection<cSearchResult<cPatientPresenter>>(results);
                }
                else
                {
                    this.AutoCompleteCollection = new ObservableCollection<cSearchResult<cPatientPresenter>>();
                }

                IsButtonXVisible = true;
            }

            // Runs even when prompt mode is off or no service is set, rebuilding the list from the
            // current collection.
            AutoComplete = new cModelSorter<cSearchResult<cPatientPresenter>>(this.AutoCompleteCollection, new cNoSortingComparer());
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            // Closing the popup without a choice clears the typed text, as on losing focus.
            if (this.FoundPatientGuid == Guid.Empty)
            {
                this.txtAutoComplete.Text = string.Empty;
            }
        }

        private void SelectedPatient_changed(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The popup closes on any selection change, including one caused by the list being
            // replaced.
            this.IsPopupOpen = false;
        }
        #endregion
    }

    /// <summary>
    /// Pairs a found item with the text that was searched and the text shown for it in the list.
    /// </summary>
    public class cSearchResult<T>
    {
        public cSearchResult(T poResult, string ptSearchTerm, string ptSearchResult)
        {
            DataModel = poResult;
            SearchTerm = ptSearchTerm;
            SearchResult = ptSearchResult;
        }
        
        public T DataModel { get; set; }
        public string SearchTerm { get; set; }
        public string SearchResult { get; set; }
    }
}
