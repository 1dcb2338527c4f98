/*
 * Code-behind for a WPF user control that only builds its XAML-defined content when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CALVAVO.Views.Info
{
    /// <summary>
    /// Interaction logic for InfoVirtualStatusOutputView.xaml
    /// </summary>
    public partial class InfoVirtualStatusOutputView : UserControl
    {
        #region Constructor(s)

        public InfoVirtualStatusOutputView()
        {
            // Runs before anything touches named elements, since they exist only after this call.
            InitializeComponent();
        }

        #endregion
    }
}
