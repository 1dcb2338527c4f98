/*
 * Code-behind for a WPF user control that has no logic in code; the constructor loads its XAML,
 * which defines all of its content and behavior.
 */
using System.Windows;
using System.Windows.Controls;

using System.Windows.Automation;
using System.Windows.Automation.Peers;
using CALVAVO.ViewModel;
using System.Windows.Interactivity;


using CALVAVO.Controls;
using CALVAVO.Common;
using System.Windows.Markup;
using System.Xml.XPath;

namespace CALVAVO.Views
{
    /// <summary>
    /// Interaction logic for TreeViewSummaryView.xaml
    /// </summary>
    public partial class TreeViewSummaryView : UserControl
    {
        #region Constructor(s)

        public TreeViewSummaryView()
        {
            // Named elements declared in markup become usable only after this call.
            InitializeComponent();
        }

        #endregion
    }
}
