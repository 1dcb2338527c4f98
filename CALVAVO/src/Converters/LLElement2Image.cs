/*
 * Maps a ladder element type and a width to the key of a DataTemplate resource, then returns that
 * template from the application's resources for a multi-binding that draws ladder logic elements.
 * Each key is a prefix chosen by element type, followed by the width when it is above 40. Several
 * element types share one prefix and therefore draw the same template. Unlike the cell converter,
 * this one uses the width as bound, without subtracting 15.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using CALVAVO.ViewModel.LL;
using System.Windows.Data;
using CALVAVO.Model;


namespace CALVAVO.Converters
{
	public class LLElement2Image : IMultiValueConverter
	{
		#region IMultiValueConverter Members

		public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			// Bound values of the wrong type fall back to NormallyOpenContact and width 40, so a
			// missing binding still draws the plain "SingleContact" template.
			LLElementVM.LadderElementType type = LLElementVM.LadderElementType.NormallyOpenContact;
			int width = 40;
			string widthExt = string.Empty;
			if (values[ 0 ] is LLElementVM.LadderElementType) {
				type = (LLElementVM.LadderElementType) values[ 0 ];
			}
			if (values[ 1 ] is int) {
				// Example: a width of 60 gives the suffix "60", so a push button gets the key
				// "PushButton60"; a width of 40 or less gives no suffix.
				width = (int) values[ 1 ];
			}
			string imageResourceName = string.Empty;
			switch (type) {
				case LLElementVM.LadderElementType.NormallyOpenContact:
				// The NAND variants of both contact kinds reuse the templates of the plain
				// contacts.
				case LLElementVM.LadderElementType.NormallyOpenContactNAND:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"SingleContact{widthExt}";
					break;
				case LLElementVM.LadderElementType.PressControl:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"PressControl{widthExt}";
					break;
				case LLElementVM.LadderElementType.SafetyOutput:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"SafetyOutput{widthExt}";
					break;
				case LLElementVM.LadderElementType.SafetyOutputA:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"SafetyOutputA{widthExt}";
					break;
				case LLElementVM.LadderElementType.SafetyOutputB:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"SafetyOutputB{widthExt}";
					break;
				case LLElementVM.LadderElementType.NormallyClosedContact:
				case LLElementVM.LadderElementType.NormallyClosedContactNAND:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"SingleInvertedContact{widthExt}";
					break;
				case LLElementVM.LadderElementType.DualContact:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"DualContact{widthExt}";
					break;
				case LLElementVM.LadderElementType.DualInvertedContact:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"DualInvertedContact{widthExt}";
					break;
				case LLElementVM.LadderElementType.PushButton:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"PushButton{widthExt}";
					break;
				// All four bypass time limit types resolve to the same "BypassTimeLimit" template
				// key.
				case LLElementVM.LadderElementType.BypassTimeLimit1:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"BypassTimeLimit{widthExt}";
					break;
				case LLElementVM.LadderElementType.BypassTimeLimit2:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"BypassTimeLimit{widthExt}";
					break;
				case LLElementVM.LadderElementType.BypassTimeLimit3:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"BypassTimeLimit{widthExt}";
					break;
				case LLElementVM.LadderElementType.BypassTimeLimit4:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"BypassTimeLimit{widthExt}";
					break;
				case LLElementVM.LadderElementType.TimedOffValue:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"TimedOffValue{widthExt}";
					break;
				case LLElementVM.LadderElementType.TimedOnValue:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"TimedOnValue{widthExt}";
					break;
				case LLElementVM.LadderElementType.DelayTimeLimit:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"DelayTimeLimit{widthExt}";
					break;
				case LLElementVM.LadderElementType.XORGate:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"XORGate{widthExt}";
					break;
				case LLElementVM.LadderElementType.SRFlipFlop:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"SRFlipFlop{widthExt}";
					break;
				case LLElementVM.LadderElementType.RSFlipFlop:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"RSFlipFlop{widthExt}";
					break;
				// LinkVertical is drawn with the "CoilRelay" template.
				case LLElementVM.LadderElementType.LinkVertical:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"CoilRelay{widthExt}";
					break;
			}
			// Element types not listed in the switch produce no key and so return null.
			if (string.IsNullOrEmpty(imageResourceName)) {
				return null;
			}

			try {
				// A missing resource gives null from TryFindResource; when Application.Current is
				// null, the resulting NullReferenceException is caught and null is returned
				// instead.
				var result = (DataTemplate)Application.Current.TryFindResource( imageResourceName );
				return result;

			} catch (NullReferenceException) {
				// do nothing
			}

			return null;
		}

		public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture )
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
