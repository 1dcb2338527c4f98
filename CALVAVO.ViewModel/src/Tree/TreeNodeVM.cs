/*
 * Tree node view model whose label, value and children are fixed when it is constructed. Only
 * IsExpanded changes afterwards, raising PropertyChanged when it does.
 */
using System.Collections.Generic;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Tree
{
    /// <summary>
    /// A tree node with a fixed label, value and children.
    /// </summary>
    public class TreeNodeVM : ViewModelBase, ITreeNodeVM
    {
        private bool _isExpanded;

        public TreeNodeVM(TextVM label, object value, IList<ITreeNodeVM> children, bool isExpanded)
        {
            Label = label;
            Value = value;
            // Keeps the caller's list itself rather than a copy, so later changes the caller makes
            // to that list show here.
            Children = children;
            _isExpanded = isExpanded;
        }

        public TextVM Label { get; private set; }

        public object Value { get; private set; }

        public IList<ITreeNodeVM> Children { get; private set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { Set(() => IsExpanded, ref _isExpanded, value); }
        }
    }
}
