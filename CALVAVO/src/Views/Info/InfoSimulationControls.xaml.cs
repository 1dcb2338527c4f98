using System.Windows.Controls;

namespace CALVAVO.Views.Info
{
    public partial class InfoSimulationControls : UserControl
    {
        /// <summary>
        /// Loads the XAML body: the simulation heading and whether simulation mode is on.
        /// </summary>
        public InfoSimulationControls()
        {
            InitializeComponent();
        }
    }
}
