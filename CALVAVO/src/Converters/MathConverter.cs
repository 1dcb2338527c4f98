/*
 * Evaluates a small left-to-right expression made of the multi-binding's values and returns a
 * number, optionally clamped and formatted as text. Operator tokens set the operation applied to
 * the next number, and numbers feed a running result. The tokens "sethighbound", "setlowbound" and
 * "string" control clamping and the output type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using log4net;
using System.Windows.Data;
using CALVAVO.ViewModel.Functional;
using CALVAVO.Common.Geometry;
using CALVAVO.Language;


namespace CALVAVO.Converters
{
	/// <summary>
	/// MathConverter
	/// </summary>
	class MathConverter : IMultiValueConverter
	{
		#region Log

		private static readonly ILog _log = LogManager.GetLogger( typeof( MathConverter ) );

		#endregion

		public enum MathOperator
		{
			Addition,
			Subtraction,
			Multiply,
			Divide,
			SetHighBound,
			SetLowBound
		};

		public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			MathOperator operatorObj = MathOperator.Addition;
			var result = (double?) null;
			var lowBound = (double?) null;
			var highBound = (double?) null;
			bool convertToString = false;


			// Tokens are matched by their lower-cased ToString, so "SetHighBound" also works; null
			// values are skipped and unrecognized non-numeric tokens are ignored.
			foreach (object obj in values.Where( v => v != null )) {
				switch (obj.ToString().ToLower()) {
					case "+":
						operatorObj = MathOperator.Addition;
						break;
					case "-":
						operatorObj = MathOperator.Subtraction;
						break;
					case "/":
						operatorObj = MathOperator.Divide;
						break;
					case "*":
						operatorObj = MathOperator.Multiply;
						break;
					case "sethighbound":
						operatorObj = MathOperator.SetHighBound;
						break;
					case "setlowbound":
						operatorObj = MathOperator.SetLowBound;
						break;
					case "string":
						convertToString = true;
						break;
					default:
						double numericValue;
						// Parsing uses the current thread culture, not the culture argument.
						if (double.TryParse( obj.ToString(), out numericValue )) {
							// The first number seeds the result whatever the operator is. After
							// that, the last operator stays in force, so 2, "+", 3, 4 gives 9.
							if (result != null) {
								switch (operatorObj) {
									case MathOperator.Addition:
										result = result + numericValue;
										break;
									case MathOperator.Subtraction:
										result = result - numericValue;
										break;
									case MathOperator.Multiply:
										result *= numericValue;
										break;
									case MathOperator.Divide:
										// Dividing by zero leaves the result unchanged.
										if (numericValue == 0) {
											// forget it
										}
										else {
											result /= numericValue;
										}
										break;
									case MathOperator.SetHighBound:
										// Numbers only become bounds once a result exists; for
										// example 10, "*", 3, "sethighbound", 25 gives 30, clamped
										// to 25. While a bound operator is current, each later
										// number replaces that bound.
										highBound = numericValue;
										break;
									case MathOperator.SetLowBound:
										lowBound = numericValue;
										break;
								}
							}
							else {
								result = numericValue;
							}
						}
						break;
				}
			}

			if (result == null) {
				// With no number at all, Binding.DoNothing leaves the target value as it is.
				return Binding.DoNothing;
			}

			if (lowBound != null && lowBound > result) {
				result = lowBound;
			}

			// The high bound is applied last, so it wins when it is below the low bound.
			if (highBound != null && highBound < result) {
				result = highBound;
			}

			if (_log.IsDebugEnabled) {
				_log.DebugFormat( "{0} = {1}", string.Join( " ", values.Select( v => v == null ? "" : v.ToString() ).ToArray() ), result );
			}

			if (convertToString) {
				return result.ToString();
			}

			return result;
		}

		public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture )
		{
			throw new NotImplementedException();
		}
	}
}
