using System.Windows.Controls;

namespace CALVAVO.Views.IndustrialEthernet
{
    public partial class EIPAssembliesView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the grid's columns and their bindings are declared there.
        /// </summary>
        public EIPAssembliesView()
        {
            InitializeComponent();
        }
    }
}
