/*
 * Code-behind for a WPF user control that loads its XAML content in the constructor and declares a
 * Loaded-style handler method with an empty body.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using CALVAVO.Controls;
using CALVAVO.Common;
using CALVAVO.ViewModel;
using System.Windows.Media.Media3D;

namespace CALVAVO.Views
{
    /// <summary>
    /// Interaction logic for RootView.xaml
    /// </summary>
    public partial class RootView : UserControl
    {
        #region Constructor(s)

        public RootView()
        {
            // Must run before any code that reads named elements.
            InitializeComponent();
        }

        #endregion

        #region Event Handler(s)

        /// <summary>
        /// The signature matches RoutedEventHandler, so this method can be attached to a Loaded
        /// event.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion
    }
}
