/*
 * Shows a searchable patient list bound to a cPatientSelectionControl view model and turns clicks,
 * arrow keys and Return into patient changes. When the data context is set, the control subscribes
 * to the view model's focus request and builds a throttled search pipeline. The pipeline queries
 * patients off the UI thread and writes the results back on it. Every patient change goes through
 * ProcessPatientChangeEvent, which sets a flag so the search field's next lost-focus is not passed
 * to the view model until the field is focused again.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Services;
using GalaSoft.MvvmLight;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    public partial class PatientSelectionBox : UserControlViewBase
    {
        #region dependency properties

        public static readonly DependencyProperty ButtonBackgroundBrushProperty = DependencyProperty
            .Register("ButtonBackgroundBrush", typeof(Brush), typeof(PatientSelectionBox), new UIPropertyMetadata(Brushes.White));

        public static readonly DependencyProperty ButtonMouseOverBrushProperty = DependencyProperty
            .Register("ButtonMouseOverBrush", typeof(Brush), typeof(PatientSelectionBox), new UIPropertyMetadata(Brushes.White));

        public static readonly DependencyProperty ButtonPressedBrushProperty = DependencyProperty
            .Register("ButtonPressedBrush", typeof(Brush), typeof(PatientSelectionBox), new UIPropertyMetadata(Brushes.White));

        #endregion

        /// <summary>
        /// True from a patient change until the search field regains focus; while it is set, losing
        /// focus does not call PatientFilterLostFocusEvent.
        /// </summary>
        private bool mbIsSearchFieldFocusProcessingDisabled;
        /// <summary>
        /// Static reference to the most recently constructed instance, overwritten by each
        /// constructor call.
        /// </summary>
        public static PatientSelectionBox moInstance;

        public PatientSelectionBox()
        {
            InitializeComponent();
            this.DataContextChanged += PatientSelectionBox_DataContextChanged;
            this.Loaded += PatientSelectionBox_Loaded;

            moInstance = this;
        }

        private void PatientSelectionBox_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Restores the list selection from the view model's SelectedObject on load; IndexOf
            // gives -1 when the object is not in PatientSelectionList, which leaves the list
            // unselected.
            var patientselection = this.DataContext as cPatientSelectionControl;
            if (patientselection != null)
            {
                if (patientselection.SelectedObject != null)
                {
                    PatientListBox.SelectedIndex = patientselection.PatientSelectionList.IndexOf(patientselection.SelectedObject);
                }
            }
        }



        public static void UpdateList()
        {
        }


        public Brush ButtonBackgroundBrush
        {
            get
            {
                return (Brush)base.GetValue(ButtonBackgroundBrushProperty);
            }
            set
            {
                base.SetValue(ButtonBackgroundBrushProperty, value);
            }
        }

        public Brush ButtonMouseOverBrush
        {
            get
            {
                return (Brush)base.GetValue(ButtonMouseOverBrushProperty);
            }
            set
            {
                base.SetValue(ButtonMouseOverBrushProperty, value);
            }
        }

        public Brush ButtonPressedBrush
        {
            get
            {
                return (Brush)base.GetValue(ButtonPressedBrushProperty);
            }
            set
            {
                base.SetValue(ButtonPressedBrushProperty, value);
            }
        }

        private void dataContext_FocusOnPatientSearchFieldNeededEvent(object sender, EventArgs e)
        {
            PatientSearchField.Focus();
        }

        private void PatientListBox_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to its ListBoxItem, so a click on any part of an
            // item counts; clicks outside items give null and pass through untouched.
            var target = ItemsControl.ContainerFromElement(PatientListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (target != null)
            {
                ProcessPatientChangeEvent(target.DataContext as cPatientPresenter);
                // Handling the event stops the ListBox from running its own selection for this
                // click.
                e.Handled = true;
            }
        }

        private void PatientSearchField_OnGotFocus(object sender, RoutedEventArgs e)
        {
            mbIsSearchFieldFocusProcessingDisabled = false;
        }

        private void PatientSearchField_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!mbIsSearchFieldFocusProcessingDisabled)
            {
                ((cPatientSelectionControl)DataContext).PatientFilterLostFocusEvent(sender, e);
            }
        }

        private void PatientSearchField_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down move the list's current item and Return commits it; all other keys fall
            // through to the text box.
            if (e.Key != Key.Down && e.Key != Key.Up && e.Key != Key.Return)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Up:
                    // MoveCurrentToPrevious returns false once it moves before the first item, so
                    // the position is put back: at index 0, Up leaves index 0.
                    if (!PatientListBox.Items.MoveCurrentToPrevious())
                    {
                        PatientListBox.Items.MoveCurrentToFirst();
                    }
                    break;
                case Key.Down:
                    // Same clamp at the end: Down on the last item returns false and is moved back
                    // to the last.
                    if (!PatientListBox.Items.MoveCurrentToNext())
                    {
                        PatientListBox.Items.MoveCurrentToLast();
                    }
                    break;
                case Key.Return:
                    ChangePatientToSelectedListItem();
                    break;
            }
            // Keeps the text box from also acting on these three keys.
            e.Handled = true;
        }

        private void ChangePatientToSelectedListItem()
        {
            var p = PatientListBox.Items.CurrentItem as cPatientPresenter;
            if (p == null)
            {
                return;
            }
            ProcessPatientChangeEvent(p);
        }

        private void PatientSelectionBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A cleared context detaches the focus handler from the previous view model and builds
            // no pipeline.
            if (e.NewValue == null)
            {
                if (e.OldValue == null)
                {
                    return;
                }

                ((cPatientSelectionControl)e.OldValue).FocusOnPatientSearchFieldNeededEvent -= dataContext_FocusOnPatientSearchFieldNeededEvent;
                return;
            }

            // A non-null context must be a cPatientSelectionControl; the cast throws otherwise.
            var lDataContext = (cPatientSelectionControl)e.NewValue;
            lDataContext.FocusOnPatientSearchFieldNeededEvent += dataContext_FocusOnPatientSearchFieldNeededEvent;
            // Observable.Start runs the query on a thread-pool thread so a slow search does not
            // block the UI.
            Func<string, IObservable<System.Collections.Generic.IEnumerable<cPatientPresenter>>> getPatients = searchTerm =>
                Observable.Start(() => string.IsNullOrEmpty(searchTerm) ? lDataContext.GetAllPatients() : lDataContext.Search(searchTerm));
            // Repeated text is dropped, empty text is ignored, and only text left unchanged for
            // 300 ms is searched: typing a, b, c within 300 ms searches only abc. Both ObserveOn
            // calls use the context current here, so results are applied on the thread that set
            // the DataContext.
            Observable.FromEventPattern<TextChangedEventArgs>(PatientSearchField, "TextChanged")
                .Select(evt => ((TextBox)evt.Sender).Text)
                .DistinctUntilChanged()
                .Where(text => text != null && text.Length >= 1)
                .Throttle(TimeSpan.FromMilliseconds(300))
                .ObserveOn(SynchronizationContext.Current)
                .SelectMany(searchTerm => getPatients(searchTerm),
                    (searchTerm, matchingPatients) => matchingPatients)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(matchingPatients =>
                {
                    lDataContext.UpdatePatientListWithSearchResults(matchingPatients);
                    // After new results, makes the first item current if none is, so Return has an
                    // item to commit.
                    if (PatientListBox.Items.CurrentItem == null && PatientListBox.Items.Count != 0)
                    {
                        PatientListBox.Items.MoveCurrentToFirst();
                    }
                });
        }


        private void ProcessPatientChangeEvent(cPatientPresenter patientPresenter)
        {
            // Set before the view model changes patient so the search field's following lost-focus
            // is not forwarded to PatientFilterLostFocusEvent.
            mbIsSearchFieldFocusProcessingDisabled = true;
            ((cPatientSelectionControl)DataContext).ChangeCurrentPatientTo(patientPresenter);
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // When the toggle is unchecked and the search field is shown, focuses it with the
            // caret after the last character so typing extends the existing filter.
            if (PatientSearchField.Visibility != Visibility.Visible)
            {
                return;
            }
            PatientSearchField.Focus();
            PatientSearchField.CaretIndex = PatientSearchField.Text.Length;
        }
    }
}
