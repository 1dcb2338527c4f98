/*
 * Code-behind for a WPF user control whose constructor does nothing but load its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CALVAVO.Views
{
    /// <summary>
    /// Interaction logic for PrintPageView.xaml
    /// </summary>
    public partial class PrintPageView : UserControl
    {
        #region Constructor(s)

        public PrintPageView()
        {
            // Creates the elements declared in markup.
            InitializeComponent();
        }

        #endregion
    }
}
