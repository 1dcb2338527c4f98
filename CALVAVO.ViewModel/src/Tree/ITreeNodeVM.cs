using System.Collections.Generic;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Tree
{
    /// <summary>
    /// A node of a tree view: a label, a value beside it (a TextVM, a MutableTextVM or null) and
    /// the nodes below it (null for a leaf).
    /// </summary>
    public interface ITreeNodeVM
    {
        TextVM Label { get; }

        object Value { get; }

        IList<ITreeNodeVM> Children { get; }

        bool IsExpanded { get; set; }
    }
}
