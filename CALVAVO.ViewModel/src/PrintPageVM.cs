using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel
{
    /// <summary>
    /// A page of a printed document: a title and the view model drawn below it (PrintPageView).
    /// </summary>
    public class PrintPageVM : ViewModelBase
    {
        public PrintPageVM(TextVM title, ViewModelBase content)
        {
            Title = title;
            Content = content;
        }

        public TextVM Title { get; private set; }

        public ViewModelBase Content { get; private set; }
    }

    /// <summary>
    /// A page whose content is a diagram, scaled to the page (PrintImagePageView).
    /// </summary>
    public class PrintImagePageVM : PrintPageVM
    {
        public PrintImagePageVM(TextVM title, ViewModelBase content) : base(title, content)
        {
        }
    }
}
