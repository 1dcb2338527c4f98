using System.Windows.Controls;

namespace CALVAVO.Views.IndustrialEthernet
{
    public partial class EIPAssembliesView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the grid's columns are declared there with no bindings
        /// shown, so any data comes from outside this class.
        /// </summary>
        public EIPAssembliesView()
        {
            InitializeComponent();
        }
    }
}
