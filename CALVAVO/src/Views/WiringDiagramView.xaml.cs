/*
 * Code-behind that loads its XAML and makes the control its own name scope, keeping registered
 * names in a private dictionary.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CALVAVO.Views
{
    public partial class WiringDiagramView : UserControl, INameScope
    {
        private Dictionary<string, object> names = new Dictionary<string, object>();

        public WiringDiagramView()
        {
            InitializeComponent();
        }

        object INameScope.FindName(string name)
        {
            object element = null;
            names.TryGetValue(name, out element);
            return element;
        }

        void INameScope.RegisterName(string name, object scopedElement)
        {
            names[name] = scopedElement;
        }

        void INameScope.UnregisterName(string name)
        {
            // The key stays with a null value, so FindName returns null for it just as for a name
            // never registered.
            names[name] = null;
        }
    }
}
