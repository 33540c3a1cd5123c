/*
 * Passes text from the search box to a cSearchControl view model. Typed text reaches SearchTerm
 * after a 500 ms pause, while Return sets it at once and starts a match search. The view model's
 * focus request is subscribed and unsubscribed through the base class's wire and unwire overrides.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    public partial class SearchBox : UserControlViewBase
    {
        public SearchBox()
        {
            InitializeComponent();
            // Throttle runs before DistinctUntilChanged, so typing abc, then abcd, then abc again
            // within 500 ms sends nothing new if abc was the last value sent. Cleared text is
            // passed on too. SynchronizationContext.Current is read during construction, so
            // SearchTerm is set on the constructing thread.
            Observable.FromEventPattern<System.Windows.Controls.TextChangedEventArgs>(SearchFieldTextBox, "TextChanged")
                .Select(evt => ((System.Windows.Controls.TextBox)evt.Sender).Text)
                .Where(text => text != null)
                .Throttle(TimeSpan.FromMilliseconds(500))
                .DistinctUntilChanged()
                .ObserveOn(SynchronizationContext.Current)
                .DistinctUntilChanged()
                .Subscribe(searchTerm =>
                {
                    var searchControl = DataContext as cSearchControl;
                    if (searchControl != null)
                    {
                        searchControl.SearchTerm = searchTerm;
                    }
                });
        }

        protected override void OnWireViewModelEvents(ViewModelBase viewModel)
        {
            var cSearchControl = viewModel as cSearchControl;
            // View models of other types are ignored; unwiring applies the same check so subscribe
            // and unsubscribe stay paired.
            if (cSearchControl == null)
            {
                return;
            }

            cSearchControl.FocusOnSearchFieldNeededEvent += OnFocusOnSearchFieldNeededEvent;
        }

        protected override void OnUnwireViewModelEvents(ViewModelBase viewModel)
        {
            var cSearchControl = viewModel as cSearchControl;
            if (cSearchControl != null)
            {
                cSearchControl.FocusOnSearchFieldNeededEvent -= OnFocusOnSearchFieldNeededEvent;
            }
        }

        private void OnFocusOnSearchFieldNeededEvent(object sender, EventArgs e)
        {
            SearchFieldTextBox.Focus();
        }

        private void OnSearchFieldLostFocus(object sender, RoutedEventArgs e)
        {
            // A null context is skipped; a context of another type makes the cast throw.
            var context = (cSearchControl)DataContext;
            context?.ProcessSearchFieldLostFocus();
        }

        private void OnSearchKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }

            var context = (cSearchControl)DataContext;
            if (context != null)
            {
                // Return bypasses the throttle by copying the box's current text straight into
                // SearchTerm before running the search.
                context.SearchTerm = context.SearchTermTextBoxText;
                context.SearchForMatchAction();
            }
        }
    }
}
