/*
 * Builds a localized caption for a device module from its ModuleType. A display text for the
 * module is built first. Each type group then wraps it in a FormatTextVM, together with localized
 * channel-kind text and, where the group has one, a fixed channel count. The result is translated
 * with the binding's culture. Types not listed in the switch throw ArgumentException.
 */
using System;
using System.Windows.Data;
using CALVAVO.Device;
using CALVAVO.Language;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.Converters
{
    public class Module2String : IValueConverter
    {
        /// <summary>
        /// Implemented explicitly, so Convert and ConvertBack can only be called through an
        /// IValueConverter reference, which is how WPF bindings call them.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An unboxing cast: a null value throws NullReferenceException, and a boxed value of
            // another type throws InvalidCastException, before any text is built.
            ModuleType vr = (ModuleType)value;

            // Built once before the switch and passed as the first argument in every branch.
            TextVM m = TextVM.FromModuleType(vr);

            TextVM vm;

            // Cases sharing a layout fall through to one body. The combined I/O modules all use
            // the same "{1}" format with the Module_IO text, whatever their variant suffix.
            switch (vr)
            {
                case ModuleType.RC26_2:
                case ModuleType.RC26_2d:
                case ModuleType.RC26_2e:
                case ModuleType.RC26_2de:
                case ModuleType.RS26_2:
                case ModuleType.RS26_2d:
                case ModuleType.RS26_2e:
                case ModuleType.RS26_2de:
                case ModuleType.RS26_2evm:
                case ModuleType.RS26_isdd:
                case ModuleType.SC26_2:
                case ModuleType.SC26_2d:
                case ModuleType.SC26_2e:
                case ModuleType.SC26_2de:
                case ModuleType.SC26_2ISDd:
                case ModuleType.SC10_2ro:
                case ModuleType.SC10_2roe:
                    vm = new FormatTextVM(
                        new StringTextVM("{1}"),
                        m,
                        TextVM.FromTextKey(TextKey.Module_IO));
                    break;

                case ModuleType.XC26_8di:
                case ModuleType.XS8ni:
                    // Multi-argument branches use "{2} {1}" with the channel-kind text key and a
                    // literal count. For XC26_8di and XS8ni the count "8" is a fixed string and is
                    // not localized, while Channel_Digital_Inputs is resolved through the text
                    // keys.
                    vm = new FormatTextVM(
                        new StringTextVM("{2} {1}"),
                        m,
                        TextVM.FromTextKey(TextKey.Channel_Digital_Inputs),
                        new StringTextVM("8"));
                    break;

                case ModuleType.XS8si:
                    vm = new FormatTextVM(
                        new StringTextVM("{2} {1}"),
                        m,
                        TextVM.FromTextKey(TextKey.Channel_Digital_Outputs),
                        new StringTextVM("8"));
                    break;

                case ModuleType.XS16si:
                    vm = new FormatTextVM(
                        new StringTextVM("{2} {1}"),
                        m,
                        TextVM.FromTextKey(TextKey.Channel_Digital_Outputs),
                        new StringTextVM("16"));
                    break;

                case ModuleType.XS2so:
                    vm = new FormatTextVM(
                        new StringTextVM("{2} {1}"),
                        m,
                        TextVM.FromTextKey(TextKey.Channel_Analog_Outputs),
                        new StringTextVM("2"));
                    break;

                case ModuleType.XS4so:
                    vm = new FormatTextVM(
                        new StringTextVM("{2} {1}"),
                        m,
                        TextVM.FromTextKey(TextKey.Channel_Analog_Outputs),
                        new StringTextVM("4"));
                    break;

                case ModuleType.XS1ro:
                    vm = new FormatTextVM(
                        new StringTextVM("{2} {1}"),
                        m,
                        TextVM.FromTextKey(TextKey.Channel_Relay),
                        new StringTextVM("1"));
                    break;

                case ModuleType.XS2ro:
                    vm = new FormatTextVM(
                        new StringTextVM("{2} {1}"),
                        m,
                        TextVM.FromTextKey(TextKey.Channel_Relay),
                        new StringTextVM("2"));
                    break;

                case ModuleType.XS4ro:
                    vm = new FormatTextVM(
                        new StringTextVM("{2} {1}"),
                        m,
                        TextVM.FromTextKey(TextKey.Channel_Relay),
                        new StringTextVM("4"));
                    break;

                // The EtherCAT-style types carry no channel count, so only the Channel_Fieldbus
                // text is passed besides m.
                case ModuleType.XSEcat:
                case ModuleType.SCeCAT:
                    vm = new FormatTextVM(
                        new StringTextVM("{1}"),
                        m,
                        TextVM.FromTextKey(TextKey.Channel_Fieldbus));
                    break;

                // Any ModuleType without a case here throws, so a new enum member needs a branch
                // before it can be shown through this converter.
                default:
                    throw new ArgumentException("Unknown module type");
            }

            // The culture comes from the binding. This lets the same caption render differently
            // when the UI language changes.
            return vm.Translate(culture);
        }

        /// <summary>
        /// One-way only: converting a caption back to a ModuleType is not supported and throws.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
