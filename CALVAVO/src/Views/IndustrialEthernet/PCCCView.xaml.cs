using System.Windows.Controls;

namespace CALVAVO.Views.IndustrialEthernet
{
    public partial class PCCCView : UserControl
    {
        /// <summary>
        /// Status and fault flag columns each appear twice, the second set suffixed FID2 (FID2 has
        /// no fault index); keep the pairs in step when editing.
        /// </summary>
        public PCCCView()
        {
            InitializeComponent();
        }
    }
}
