/*
 * Code-behind for a user control whose TimeVisibility dependency property shows or hides the XAML
 * column named timeColumn.
 */
using System.Windows;
using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class FaultLogsRecordView : UserControl
    {
        public FaultLogsRecordView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to Visible, and the callback runs only on a change, so the default alone never
        /// touches the column.
        /// </summary>
        public static readonly DependencyProperty TimeVisibilityProperty =
            DependencyProperty.Register("TimeVisibility", typeof(Visibility), typeof(FaultLogsRecordView),
                                        new FrameworkPropertyMetadata(Visibility.Visible, new PropertyChangedCallback(TimeVisibilityChanged)));

        public Visibility TimeVisibility
        {
            get { return (Visibility)GetValue(TimeVisibilityProperty); }
            set { SetValue(TimeVisibilityProperty, value); }
        }

        private static void TimeVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // FindName searches the control's XAML namescope; a missing column, or one of another
            // type, gives null and the change is ignored.
            var gridColumn = (d as FrameworkElement).FindName("timeColumn") as DataGridTemplateColumn;

            if (gridColumn != null)
            {
                Visibility newValue = (Visibility)e.NewValue;
                gridColumn.Visibility = newValue;
            }
        }

    }
}
