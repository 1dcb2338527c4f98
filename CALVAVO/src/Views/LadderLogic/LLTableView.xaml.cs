/*
 * Code-behind for a WPF user control whose only work is loading the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;

using System.Windows.Markup;

namespace CALVAVO.Views.LadderLogic
{
    /// <summary>
    /// Interaction logic for LLTableView.xaml
    /// </summary>
    public partial class LLTableView : UserControl
    {
        #region Constructor(s)

        public LLTableView()
        {
            // Builds the element tree from the paired markup.
            InitializeComponent();
        }

        #endregion
    }
}
