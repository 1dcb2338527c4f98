/*
 * Toolbar user control whose class adds no behavior beyond loading its XAML content in the
 * constructor.
 */
using System.Windows.Controls;
using System.Windows;

using Microsoft.Win32;

using FileDialog = System.Windows.Forms.FileDialog;

namespace CALVAVO.Views.Functional
{
    /// <summary>
    /// Interaction logic for Toolbar.xaml
    /// </summary>
    public partial class Toolbar : UserControl
    {
        public Toolbar()
        {
            this.InitializeComponent();
        }
    }
}
