using System.Windows;

namespace CALVAVO.Windows
{
    /// <summary>
    /// A message with one button. The caller fills MainText, ButtonText and the title.
    /// </summary>
    public partial class BannerMessageBox : Window
    {
        public BannerMessageBox()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
