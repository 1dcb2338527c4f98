using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for PrintSelectionView.xaml
    /// </summary>
    public partial class PrintSelectionView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML; named elements stay null until it has run.
        /// </summary>
        public PrintSelectionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prints the pages of the parts chosen, each from a new sheet, under the project's name,
        /// on the printer the user picks, and closes the dialog; cancelling the printer's dialog
        /// leaves this one open.
        /// </summary>
        private void Print_Click(object sender, RoutedEventArgs e)
        {
            var selection = (PrintSelectionVM)DataContext;
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            var document = new FlowDocument
            {
                PageWidth = dialog.PrintableAreaWidth,
                PageHeight = dialog.PrintableAreaHeight,
                ColumnWidth = dialog.PrintableAreaWidth,
                PagePadding = new Thickness(48)
            };
            var title = new StyledTextVM(selection.Title) { FontSize = 24, FontWeight = FontWeights.Bold };
            document.Blocks.Add(new BlockUIContainer(new StyledTextView { DataContext = title }));
            foreach (PrintPageVM page in selection.CreateDocument())
            {
                document.Blocks.Add(new BlockUIContainer(new ContentControl { Content = page }) { BreakPageBefore = document.Blocks.Count > 1 });
            }
            dialog.PrintDocument(((IDocumentPaginatorSource)document).DocumentPaginator, title.Translate(CultureInfo.CurrentUICulture));
            selection.Close();
        }
    }
}
