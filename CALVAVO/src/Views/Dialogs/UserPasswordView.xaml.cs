/*
 * A WPF user control; its code-behind does nothing beyond loading the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CALVAVO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for UserPasswordView.xaml
    /// </summary>
    public partial class UserPasswordView : UserControl
    {
        public UserPasswordView()
        {
            // Named elements exist only after this call.
            InitializeComponent();
        }
    }
}
