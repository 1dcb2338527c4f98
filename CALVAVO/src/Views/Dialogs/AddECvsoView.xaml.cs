/*
 * Dialog view whose code-behind only loads its XAML layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

using CALVAVO.Common;
using CALVAVO.Language;
using CALVAVO.ViewModel.Functional;

namespace CALVAVO.Views.Dialogs
{
    public partial class AddECvsoView : UserControl    {
        public AddECvsoView(){
            InitializeComponent();
        }
    }
}
