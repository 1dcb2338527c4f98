using System.Collections.Generic;
using System.Windows;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.Windows
{
    /// <summary>
    /// Asks a question with a button per choice. The window binds to itself (the caller sets
    /// DataContext to it).
    /// </summary>
    public partial class GenericQuestion : Window
    {
        /// <param name="choices">The answers offered, one button each.</param>
        /// <param name="questionText">The question.</param>
        /// <param name="header">The window title.</param>
        public GenericQuestion(IEnumerable<TextVM> choices, TextVM questionText, TextVM header)
        {
            Choices = choices;
            QuestionText = questionText;
            Header = header;
            InitializeComponent();
        }

        public IEnumerable<TextVM> Choices { get; private set; }

        public TextVM QuestionText { get; private set; }

        public TextVM Header { get; private set; }

        /// <summary>
        /// The choice taken; null when the question was cancelled or closed without one.
        /// </summary>
        public TextVM ReturnResult { get; private set; }

        private void ButtonChoice_Click(object sender, RoutedEventArgs e)
        {
            // Each choice button's DataContext is the choice it shows.
            ReturnResult = (TextVM)((FrameworkElement)sender).DataContext;
            Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = null;
            Close();
        }
    }
}
