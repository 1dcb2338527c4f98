/*
 * Code-behind for a user control whose constructor loads its XAML-defined content; the class adds
 * no logic of its own.
 */
using log4net;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using CALVAVO.Common;

namespace CALVAVO.Views.Isd
{
    /// <summary>
    /// Interaction logic for IsdView.xaml
    /// </summary>
    public partial class IsdView : UserControl
    {
        public IsdView()
        {
            InitializeComponent();
        }
    }
}
