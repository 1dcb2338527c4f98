using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using log4net;

using CALVAVO.ViewModel.Messages;

namespace CALVAVO.Converters
{
    /// <summary>
    /// Evaluates the bound values strictly left to right: operator tokens change the current
    /// operation, numbers apply it, and the bounds clamp the result at the end.
    /// </summary>
    class MathConverter : IMultiValueConverter
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(MathConverter));

        public enum MathOperator
        {
            Addition,
            Subtraction,
            Multiply,
            Divide,
            SetHighBound,
            SetLowBound
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            MathOperator cmd = MathOperator.Addition;
            double? output = null;
            double? lowBound = null;
            double? highBound = null;
            bool stringOutput = false;

            // Null values are skipped so unset bindings do not break the expression.
            var visibleValues = values.Where(v => v != null);
            foreach (var vConcrete in visibleValues)
            {
                var v = vConcrete.ToString().ToLower();
                // Tokens are matched case-insensitively; "string" turns the result into text.
                switch (v)
                {
                    case "+":
                        cmd = MathOperator.Addition;
                        break;
                    case "-":
                        cmd = MathOperator.Subtraction;
                        break;
                    case "/":
                        cmd = MathOperator.Divide;
                        break;
                    case "*":
                        cmd = MathOperator.Multiply;
                        break;
                    case "sethighbound":
                        cmd = MathOperator.SetHighBound;
                        break;
                    case "setlowbound":
                        cmd = MathOperator.SetLowBound;
                        break;
                    case "string":
                        stringOutput = true;
                        break;
                    default:
                    {
                        double parsedV = 0;
                        // Parsing uses the current thread culture, not the binding culture; text
                        // that is not a number is ignored.
                        var successful = double.TryParse(vConcrete.ToString(), out parsedV);
                        if(!successful)
                        {
                            break; // to next v
                        }
                        // The first number seeds the result whatever operator came before it, e.g.
                        // "-", 5, 3 gives 2, not -8.
                        if (output.HasValue)
                        {
                            switch (cmd)
                            {
                                case MathOperator.Addition:
                                    output += parsedV;
                                    break;
                                case MathOperator.Subtraction:
                                    output -= parsedV;
                                    break;
                                case MathOperator.Multiply:
                                    output *= parsedV;
                                    break;
                                case MathOperator.Divide:
                                    // A zero divisor is skipped and the result is left unchanged.
                                    if (parsedV == 0)
                                    {
                                        break; // to next v
                                    }
                                    output /= parsedV;
                                    break;
                                // A bound only takes effect once a result exists; a bound number
                                // given first becomes the result instead.
                                case MathOperator.SetHighBound:
                                    highBound = parsedV;
                                    break;
                                case MathOperator.SetLowBound:
                                    lowBound = parsedV;
                                    break;
                            }  
                        }
                        else
                        {
                            output = parsedV;
                        }
                        break;
                    }
                }
            }

            // With no number among the values nothing is pushed to the target.
            if (!output.HasValue)
            {
                return Binding.DoNothing;
            }
            // The low bound is applied first, so when it exceeds the high bound the high bound
            // wins, e.g. low 10, high 5 on 3 gives 5.
            if (lowBound.HasValue && lowBound > output)
            {
                output = lowBound;
            }
            if (highBound.HasValue && highBound < output)
            {
                output = highBound;
            }

            if (_log.IsDebugEnabled)
            {
                _log.DebugFormat("{0} = {1}", string.Join(" ", values.Select(v => v == null ? "" : v.ToString()).ToArray()), output);
            }

            if (stringOutput)
            {
                return output.ToString();
            }
            return output;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
