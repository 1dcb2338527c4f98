/*
 * Code-behind for a WPF user control whose only work in code is loading its XAML layout when an
 * instance is created.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Messaging;
using CALVAVO.Controls;
using CALVAVO.ViewModel;
using System.Windows.Markup;

namespace CALVAVO.Views
{
    /// <summary>
    /// Interaction logic for ToolbarView.xaml
    /// </summary>
    public partial class ToolbarView : UserControl
    {
        #region Constructor(s)

        public ToolbarView()
        {
            // Creates the markup's elements for this instance.
            InitializeComponent();
        }

        #endregion
    }
}
