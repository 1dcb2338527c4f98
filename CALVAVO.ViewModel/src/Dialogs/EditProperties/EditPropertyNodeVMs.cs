/*
 * View models for the node settings of the properties dialog. Each one wraps one model node or one
 * input signal and passes the view's reads and writes straight to it. Each also turns the model's
 * change notices into change notices for its own bound property. The muting editor has no model
 * property behind it, so it announces its own changes instead.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAVO.Language;
using CALVAVO.Model.Property;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs.EditProperties
{
    /// <summary>Whether an input node that can be hidden is shown (and so takes a signal).</summary>
    public class EditPropertyNodeVisibilityVM : EditPropertyVM<Node>
    {
        public EditPropertyNodeVisibilityVM(EditPropertiesVM parent, Node node) : base(parent, node) { }

        public Node ManagedNode
        {
            get { return _property; }
        }

        public bool IsVisible
        {
            get { return _property.Visibility == NodeVisibility.Visible; }
            set { _property.Visibility = value ? NodeVisibility.Visible : NodeVisibility.Hidden; }
        }

        protected override void OnPropertyValueChanged(string propertyName)
        {
            // Only a change of the node's Visibility affects IsVisible; any other name reported
            // for the node is ignored.
            if (propertyName == "Visibility")
            {
                RaisePropertyChanged(() => IsVisible);
            }
        }
    }

    /// <summary>How many signals an input node takes: from its minimum, and no fewer than are connected, to its maximum.</summary>
    public class EditPropertyNodeSourceCountVM : EditPropertyVM<InputNode>
    {
        public EditPropertyNodeSourceCountVM(EditPropertiesVM parent, InputNode node) : base(parent, node) { }

        public override TextVM Label
        {
            // A mutable node gets the text under NodeLabel_MM; every other node keeps the base
            // label.
            get { return _property.IsMutable ? TextVM.FromTextKey(TextKey.NodeLabel_MM) : base.Label; }
        }

        public IEnumerable<int> Choices
        {
            get
            {
                // The lowest choice is the larger of the minimum and the count already connected,
                // so connected signals can't be switched off. Example: minimum 1, 3 connected and
                // maximum 4 give fewest 3 and a count of 4 - 3 + 1 = 2, so the choices are 3 and
                // 4.
                int fewest = System.Math.Max(_property.MinimumConnections, _property.ConnectedSourcesCount);
                // Math.Max(0, …) keeps the count from going negative when the maximum is below
                // fewest, so the result is an empty list instead of an exception from
                // Enumerable.Range. ToList builds a new list on each read.
                return Enumerable.Range(fewest, System.Math.Max(0, _property.MaximumConnections - fewest + 1)).ToList();
            }
        }

        public int Selected
        {
            get { return _property.EnabledSourcesCount; }
            set { _property.EnabledSourcesCount = value; }
        }

        protected override void OnPropertyValueChanged(string propertyName)
        {
            if (propertyName == "EnabledSourcesCount")
            {
                RaisePropertyChanged(() => Selected);
            }
        }
    }

    /// <summary>Whether an element's output signal is inverted.</summary>
    public class EditPropertyOutputNodeInversionVM : EditPropertyVM<OutputNode>
    {
        public EditPropertyOutputNodeInversionVM(EditPropertiesVM parent, OutputNode node) : base(parent, node) { }

        public bool IsInverted
        {
            get { return _property.IsInverted; }
            set { _property.IsInverted = value; }
        }

        protected override void OnPropertyValueChanged(string propertyName)
        {
            if (propertyName == "IsInverted")
            {
                RaisePropertyChanged(() => IsInverted);
            }
        }
    }

    /// <summary>Whether one signal into a mutable input node is muted when off.</summary>
    public class EditPropertyNodeSourceMutingVM : EditPropertyVM
    {
        private readonly InputNode.Source _source;

        public EditPropertyNodeSourceMutingVM(EditPropertiesVM parent, InputNode node, InputNode.Source source)
            : base(parent)
        {
            _source = source;
            // IsEnabled is copied from the signal once, here; this class doesn't update it later.
            IsEnabled = source.IsEnabled;
        }

        public override TextVM Label
        {
            get { return TextVM.FromInputNodeSource(_source); }
        }

        public bool IsMuted
        {
            get { return _source.IsMuted; }
            set
            {
                // Notifies only on a real change, so setting the same value again raises nothing.
                if (_source.IsMuted != value)
                {
                    _source.IsMuted = value;
                    RaisePropertyChanged(() => IsMuted);
                }
            }
        }
    }
}
