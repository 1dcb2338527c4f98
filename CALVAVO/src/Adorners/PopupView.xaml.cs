/*
 * Backs a user control whose markup is loaded by InitializeComponent and adds one boolean
 * dependency property, ShowManualInfo, which callers or the markup can set or bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace CALVAVO.Adorners {
    /// <summary>
    /// Interaction logic for PopupView.xaml
    /// </summary>
    public partial class PopupView : UserControl {
        /// <summary>
        /// Defaults to true, so an instance whose property is never set reads true.
        /// </summary>
        public static readonly DependencyProperty ShowManualInfoProperty =
            DependencyProperty.Register("ShowManualInfo", typeof(bool), typeof(PopupView), new UIPropertyMetadata(true));

        public bool ShowManualInfo {
            get { return (bool)GetValue(ShowManualInfoProperty); }
            set { SetValue(ShowManualInfoProperty, value); }
        }

        public PopupView() {
            InitializeComponent();
        }
    }
}
