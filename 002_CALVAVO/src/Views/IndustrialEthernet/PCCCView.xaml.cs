using System.Windows.Controls;

namespace CALVAVO.Views.IndustrialEthernet
{
    public partial class PCCCView : UserControl
    {
        /// <summary>
        /// Status, fault flag and fault index columns each appear twice, the second set suffixed
        /// FID2; keep the pairs in step when editing.
        /// </summary>
        public PCCCView()
        {
            InitializeComponent();
        }
    }
}
