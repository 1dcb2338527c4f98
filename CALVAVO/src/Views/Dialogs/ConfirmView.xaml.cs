/*
 * Code-behind for a confirmation dialog that sets ConfirmVM.HasScrolledToBottom once its scroll
 * viewer reaches the bottom. The same check runs on scrolling, on the viewer's Loaded event and on
 * DataContext changes. This code only ever sets the flag to true.
 */
using System.Windows;
using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class ConfirmView : UserControl
    {
        public ConfirmView()
        {
            InitializeComponent();
            // The check runs again on load, so content that never scrolls still sets the flag.
            scrollViewer.Loaded += scrollViewer_Loaded;
        }

        private void scrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // Null event args are passed because the handler reads only the sender.
            ScrollViewer_ScrollChanged(scrollViewer, null);
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Calls made before the viewer is loaded do nothing, and the Loaded handler repeats
            // the check.
            if (sender is ScrollViewer sv && sv.IsLoaded)
            {
                double verticalOffset = sv.VerticalOffset;
                double scrollableHeight = sv.ScrollableHeight;

                // 滚动到底部 = 垂直偏移量 == 可滚动高度
                if (verticalOffset == scrollableHeight)
                {
                    // If the content fits without scrolling, both values are 0, so this branch
                    // runs right after load.
                    if (DataContext is CALVAVO.ViewModel.Dialogs.ConfirmVM confirmVM)
                    {
                        confirmVM.HasScrolledToBottom = true;
                    }
                }
            }
        }

        // 监听DataContext变化，当ViewModel绑定后手动触发ScrollViewer_ScrollChanged
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // If the view is not loaded yet, this call does nothing.
            if (FindName("scrollViewer") is ScrollViewer sv)
            {
                ScrollViewer_ScrollChanged(sv, null);
            }
        }
    }
}
