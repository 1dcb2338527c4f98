using System.Windows.Controls;

namespace CALVAVO.Views.Info
{
    public partial class InfoSimulationControls : UserControl
    {
        /// <summary>
        /// Loads a XAML body holding only an empty Grid; no controls are declared.
        /// </summary>
        public InfoSimulationControls()
        {
            InitializeComponent();
        }
    }
}
