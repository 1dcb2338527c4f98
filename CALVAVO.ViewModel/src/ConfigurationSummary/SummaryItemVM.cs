using System.Collections.Generic;
using System.Linq;
using CALVAVO.Language;
using CALVAVO.Model.Element;
using CALVAVO.ViewModel.Text;
using CALVAVO.ViewModel.Tree;

namespace CALVAVO.ViewModel.ConfigurationSummary
{
    /// <summary>
    /// An element in the summary tree: its name, and below it its type, circuit, terminals, the
    /// safety outputs it controls and the elements it is connected to, as far as it has them.
    /// </summary>
    public class SummaryItemVM : TreeNodeVM
    {
        public SummaryItemVM(Base element, bool isExpanded)
            : base(new StringTextVM(element.FullName), null, Rows(element).ToList(), isExpanded)
        {
            Element = element;
        }

        public Base Element { get; private set; }

        private static IEnumerable<ITreeNodeVM> Rows(Base element)
        {
            yield return Row(TextKey.LABEL_ELEMENT_TYPE, TextVM.FromElementType(element.Type));
            if (element.Properties.Circuit != null)
            {
                yield return Row(TextKey.LABEL_CIRCUIT_TYPE, TextVM.FromCircuitType(element.Properties.Circuit.Value));
            }
            var physical = element as Physical;
            if (physical != null && physical.TerminalUser.Terminals.Count > 0)
            {
                yield return Row(TextKey.LABEL_TERMINALS, new StringTextVM(string.Join(", ", physical.TerminalUser.Terminals.Select(t => t.Number))));
            }
            if (element.Properties.OutputNodePrimary != null)
            {
                yield return Row(TextKey.LABEL_SAFETY_OUTPUTS_CONTROLLED, new AffectedSafetyOutputsListVM(element));
                yield return Row(TextKey.LABEL_DIRECTLY_MAPPED_TO, new DirectConnectionsListVM(element));
            }
        }

        private static ITreeNodeVM Row(TextKey label, object value)
        {
            return new TreeNodeVM(TextVM.FromTextKey(label), value, null, false);
        }
    }
}
