/*
 * Code-behind for a WPF user control with no logic in code; the constructor builds the element
 * tree described in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents.Serialization;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace CALVAVO.Views
{
    /// <summary>
    /// Interaction logic for StyledTextView.xaml
    /// </summary>
    public partial class StyledTextView : UserControl
    {
        #region Constructor(s)

        public StyledTextView()
        {
            // Named elements exist only after this returns.
            InitializeComponent();
        }

        #endregion
    }
}
