using System.Windows;
using System.Windows.Controls;
using CALVAVO.ViewModel.Dialogs;

namespace CALVAVO.Views.Dialogs
{
    public partial class ConfirmView : UserControl
    {
        public ConfirmView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates scrollViewer.
            scrollViewer.Loaded += scrollViewer_Loaded;
        }

        /// <summary>
        /// Content shorter than the viewport raises no scroll event, so check once on load.
        /// </summary>
        void scrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer_ScrollChanged(scrollViewer, null);
        }


        /// <summary>
        /// A null event argument is allowed; only the sender's offsets are read.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            // Before load the offsets are not yet measured and would read as zero.
            if ((scrollViewer != null) &&
                scrollViewer.IsLoaded)
            {
                double verticalOffset = scrollViewer.VerticalOffset;
                double scrollableHeight = scrollViewer.ScrollableHeight;

                // Exact equality; with no scrollable content both are 0, so this counts as the
                // bottom.
                if (verticalOffset == scrollableHeight)
                {
                    ConfirmVM vm = this.DataContext as ConfirmVM;
                    if (vm != null)
                        vm.HasScrolledToBottom = true;
                }
            }
        }

        /// <summary>
        /// A new view model starts unflagged, so it is re-checked against the current scroll
        /// position.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ScrollViewer scrollViewer = this.FindName("scrollViewer") as ScrollViewer;
            if (scrollViewer != null)
                ScrollViewer_ScrollChanged(scrollViewer, null);
        }
    }
}
