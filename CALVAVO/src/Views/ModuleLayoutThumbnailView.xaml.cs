/*
 * Code-behind for a WPF user control that adds no code of its own; construction only loads its
 * XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Interactivity;

namespace CALVAVO.Views
{
    /// <summary>
    /// Interaction logic for ModuleLayoutThumbnailView.xaml
    /// </summary>
    public partial class ModuleLayoutThumbnailView : UserControl
    {
        #region Constructor(s)

        public ModuleLayoutThumbnailView()
        {
            // Creates the elements declared in the markup.
            InitializeComponent();
        }

        #endregion
    }


}
