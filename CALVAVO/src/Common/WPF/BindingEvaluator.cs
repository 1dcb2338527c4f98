using System.Windows;
using System.Windows.Data;

namespace CALVAVO.Common.WPF
{
    /// <summary>
    /// Reads the value a binding path gives on a source object, the way a Binding would, without
    /// an element to bind.
    /// </summary>
    public class BindingEvaluator : DependencyObject
    {
        private static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(BindingEvaluator), new PropertyMetadata(null));

        /// <summary>
        /// The value at the path on the source; null where the path does not resolve.
        /// </summary>
        public static object GetValue(object source, string path)
        {
            var evaluator = new BindingEvaluator();
            BindingOperations.SetBinding(evaluator, ValueProperty, new Binding(path) { Source = source, Mode = BindingMode.OneTime });
            var value = evaluator.GetValue(ValueProperty);
            BindingOperations.ClearBinding(evaluator, ValueProperty);
            return value;
        }
    }
}
