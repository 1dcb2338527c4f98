/*
 * Code-behind for a WPF user control with no behavior of its own; the constructor builds the
 * element tree described in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;

using System.Windows.Markup;

namespace CALVAVO.Views.LadderLogic
{
    /// <summary>
    /// Interaction logic for LLElementView.xaml
    /// </summary>
    public partial class LLElementView : UserControl
    {
        #region Constructor(s)

        public LLElementView()
        {
            // Creates the markup's elements for this instance.
            InitializeComponent();
        }

        #endregion
    }
}
