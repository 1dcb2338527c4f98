/*
 * Shows an info icon whose tooltip is set directly or translated from a text key, and whose
 * hyperlink asks the root view model to show the help topic assigned to the control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using CALVAVO.ViewModel;

namespace CALVAVO.Controls
{
    /// <summary>
    /// Interaktionslogik für InfoButtonControl.xaml
    /// </summary>
    public partial class InfoButtonControl : UserControl
    {
        private HelpTopic _helpTopic = HelpTopic.None;

        public InfoButtonControl()
        {
            InitializeComponent();
            // Clears the icon's tooltip until one of the tooltip setters assigns text.
            ImageIcon.ToolTip = null;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Clicks do nothing unless the DataContext is a ViewModelBase.
            if (this.DataContext is ViewModelBase vm)
            {
                vm.RootVM.ShowHelp(_helpTopic);
            }
        }

        public HelpTopic HelpTopic
        {
            set { _helpTopic = value; }
        }

        public string ToolTipText
        {
            set
            {
                ImageIcon.ToolTip = value;
            }
        }

        public Language.TextKey ToolTipTextKey
        {
            set
            {
                // Translates once, with the control's Language at assignment time; a later
                // Language change leaves the tooltip text as it was.
                var culture = new CultureInfo(this.Language.IetfLanguageTag);
                string text = new ViewModel.Text.KeyTextVM(value).Translate(culture);
                ImageIcon.ToolTip = text;
            }
        }
    }
}
