/*
 * Code-behind for a WPF user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CALVAVO.Views
{
    /// <summary>
    /// Interaction logic for TestFlowDoc.xaml
    /// </summary>
    public partial class TestFlowDoc : UserControl
    {
        #region Constructor(s)

        public TestFlowDoc()
        {
            // Builds the element tree from the markup.
            InitializeComponent();
        }

        #endregion
    }
}
