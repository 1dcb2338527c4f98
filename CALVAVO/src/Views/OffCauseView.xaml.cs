/*
 * Code-behind for a WPF user control with no logic in code; everything it shows and does is
 * declared in its XAML, which the constructor loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using GalaSoft.MvvmLight.Command;
using CALVAVO.Controls;
using CALVAVO.ViewModel;
using CALVAVO.Common;
using System.Windows.Controls.Primitives;
using GalaSoft.MvvmLight.Messaging;

namespace CALVAVO.Views
{
    /// <summary>
    /// Interaction logic for OffCauseView.xaml
    /// </summary>
    public partial class OffCauseView : UserControl
    {
        #region Constructor(s)

        public OffCauseView()
        {
            // Named elements from the markup exist only after this call returns.
            InitializeComponent();
        }

        #endregion
    }
}
