/*
 * Code-behind for a WPF user control that adds no logic beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CALVAVO.Views.Info
{
    /// <summary>
    /// Interaction logic for PropertiesGrid.xaml
    /// </summary>
    public partial class PropertiesGrid : UserControl
    {
        #region Constructor(s)

        public PropertiesGrid()
        {
            // Builds the control's content from its paired markup.
            InitializeComponent();
        }

        #endregion
    }
}
