/*
 * Multi-binding converter that picks the DataTemplate used to draw a ladder-logic element. The
 * first bound value selects the element type and the second its width, and the two are combined
 * into a resource key looked up in the application's resources. Several element types share one
 * image name, and a width above 40 appends the number to the key, so wider variants are separate
 * resources. An element type with no case, a missing resource or no running application all give
 * null.
 */
using System;
using System.Windows;
using System.Windows.Data;

using CALVAVO.ViewModel.LL;


using log4net;

namespace CALVAVO.Converters
{
    public class LLElement2Image : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // These defaults apply when a bound value is unset or of another type, so an unbound
            // element draws as a single contact at the base width.
            var type = LLElementVM.LadderElementType.SingleContact;
            int width = 40;
            // This stays empty for widths of 40 or less, so all those widths share the key without
            // a suffix.
            string imageWidth = string.Empty;


            // The type checks skip boxed values of other types, such as
            // DependencyProperty.UnsetValue while a binding is still unresolved.
            if (values[0] is LLElementVM.LadderElementType) type = (LLElementVM.LadderElementType)values[0];
            if (values[1] is int) width = (int)values[1];

            string key = string.Empty;

            // For example, DualContact with width 60 gives the key DualContact60, while width 40
            // or 30 gives DualContact.
            switch (type)
            {
                // The definite variant uses the same image as the plain single contact.
                case LLElementVM.LadderElementType.SingleContact:
                case LLElementVM.LadderElementType.SingleContactDefinite:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "SingleContact", imageWidth);

                    break;

                case LLElementVM.LadderElementType.SafetyOutput:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "SafetyOutput", imageWidth);
                    break;

                case LLElementVM.LadderElementType.SafetyOutputA:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "SafetyOutputA", imageWidth);

                    break;

                case LLElementVM.LadderElementType.SafetyOutputB:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "SafetyOutputB", imageWidth);

                    break;

                // Inverted contacts map to resource names that use Inverted rather than Not.
                case LLElementVM.LadderElementType.SingleNotContact:
                case LLElementVM.LadderElementType.SingleNotContactDefinite:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "SingleInvertedContact", imageWidth);

                    break;

                case LLElementVM.LadderElementType.DualContact:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "DualContact", imageWidth);

                    break;

                case LLElementVM.LadderElementType.DualNotContact:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "DualInvertedContact", imageWidth);

                    break;

                case LLElementVM.LadderElementType.PushButton:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "PushButton", imageWidth);

                    break;

                // All four bypass-limit variants resolve to the same BypassTimeLimit key, so at a
                // given width they look identical.
                case LLElementVM.LadderElementType.BypassLimitOnTrue:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "BypassTimeLimit", imageWidth);

                    break;

                case LLElementVM.LadderElementType.BypassLimitOffTrue:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "BypassTimeLimit", imageWidth);

                    break;

                case LLElementVM.LadderElementType.BypassLimitOnFalse:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "BypassTimeLimit", imageWidth);

                    break;

                case LLElementVM.LadderElementType.BypassLimitOffFalse:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "BypassTimeLimit", imageWidth);

                    break;

                case LLElementVM.LadderElementType.TimedOff:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "TimedOffValue", imageWidth);

                    break;

                case LLElementVM.LadderElementType.TimedOn:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "TimedOnValue", imageWidth);

                    break;

                case LLElementVM.LadderElementType.DelayTimer:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "DelayTimeLimit", imageWidth);

                    break;

                // The resource name spells XOR in upper case.
                case LLElementVM.LadderElementType.XorGate:


                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "XORGate", imageWidth);

                    break;

                case LLElementVM.LadderElementType.SR:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "SRFlipFlop", imageWidth);

                    break;

                case LLElementVM.LadderElementType.RS: 

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "RSFlipFlop", imageWidth);

                    break;

                // CoilRelay is the last mapped type. A new element type needs its own case here,
                // or it gets no template.
                case LLElementVM.LadderElementType.CoilRelay: 

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "CoilRelay", imageWidth);

                    break;


                 

            }

            // An element type not listed above leaves the key empty, and no lookup is tried.
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            try
            {
                // TryFindResource returns null instead of throwing when the key is missing, and
                // null passes through the cast, so an undefined width variant gives no template.
                return (DataTemplate)Application.Current.TryFindResource(key);
            }
            catch(NullReferenceException)
            {
                // This is reached when Application.Current is null, as when code runs without a
                // WPF Application object.
                return null;
            }
        }

        /// <summary>
        /// Only one-way bindings are supported; converting back throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
