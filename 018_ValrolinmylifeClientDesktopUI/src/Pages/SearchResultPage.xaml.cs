/*
 * Code-behind for the search results grid. Sorting and row double-clicks go to the
 * cSearchResultsPage view model. Scroll events feed an Rx pipeline that shows the scroll-bar thumb
 * right away and hides it again 3 seconds after scrolling stops.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Valrolin.mylife.Client.CommonUI.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;

namespace Valrolin.mylife.Client.DesktopUI.Pages
{
    /// <summary>
    /// Interaction logic for SearchResultPage.xaml
    /// </summary>
    public partial class SearchResultPage : UserControl
    {
        public SearchResultPage()
        {
            this.InitializeComponent();
            this.DataContextChanged += this.LogBookDataContextChanged;
        }

        public event EventHandler<ScrollChangedEventArgs> OnGridWasScrolledEvent;

        private void LogBookDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This cast throws if the new DataContext is some other type.
            var viewModel = (cSearchResultsPage)this.DataContext;

            // Do shows the thumb on every scroll event. Throttle passes an event through only
            // after 3000 ms with no new one: scrolls at 0 s, 1 s and 2 s hide the thumb at about 5
            // s. ObserveOn returns to the context captured here, so the hide runs on that thread
            // and not on the timer.
            Observable.FromEventPattern<ScrollChangedEventArgs>(this, nameof(this.OnGridWasScrolledEvent))
                .Do(data => viewModel.IsScrollBarThumbVisible = true)
                .DistinctUntilChanged()
                .Throttle(TimeSpan.FromMilliseconds(3000))
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(data => viewModel.IsScrollBarThumbVisible = false);

        }

        private void SearchResultDataGrid_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            this.OnGridWasScrolledEvent?.Invoke(sender, e);
        }

        private void SearchResultDataGrid_OnSorting(object sender, DataGridSortingEventArgs e)
        {
            // Marking the event handled stops the grid's own column sort, so only the view model's
            // sorting applies.
            e.Handled = true;

            var viewModel = (cSearchResultsPage)this.DataContext;

            viewModel?.SortingByDataGridColumn(e.Column);
        }

        private void SearchResultRow_OnDoubleClickHandler(object sender, MouseButtonEventArgs e)
        {
            var viewModel = (cSearchResultsPage)this.DataContext;

            viewModel?.GoToSelectedSearchResult();
        }
    }
}
