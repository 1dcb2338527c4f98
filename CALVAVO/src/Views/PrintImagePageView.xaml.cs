/*
 * Code-behind for a WPF user control that only loads its XAML-defined content when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CALVAVO.Views
{
    /// <summary>
    /// Interaction logic for PrintImagePageView.xaml
    /// </summary>
    public partial class PrintImagePageView : UserControl
    {
        #region Constructor(s)

        public PrintImagePageView()
        {
            // Builds the control's elements from markup.
            InitializeComponent();
        }

        #endregion
    }
}
