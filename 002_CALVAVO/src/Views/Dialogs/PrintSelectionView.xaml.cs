using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CALVAVO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for PrintSelectionView.xaml
    /// </summary>
    public partial class PrintSelectionView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML; named elements stay null until it has run.
        /// </summary>
        public PrintSelectionView()
        {
            InitializeComponent();
        }
    }
}
