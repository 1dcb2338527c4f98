/*
 * Picks the picture for a device module: a ModuleType value from a binding is mapped by a switch
 * to a resource key. The key is looked up as a DataTemplate in the application's resources. If no
 * template has that key, the shared "NoImage" template is returned instead. Input that is not a
 * ModuleType, or a lookup that throws NullReferenceException, yields an empty string.
 */
using System;
using System.Windows;
using System.Windows.Data;
using CALVAVO.Device;

namespace CALVAVO.Converters
{
    public class Module2ImagePath : IValueConverter
    {
        #region IValueConverter Members
        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a ModuleType, null included, skips the lookup and goes straight
            // to the empty-string result.
            if (value is ModuleType)
            {
                ModuleType vr = (ModuleType)value;

                string v = "";

                // Each case maps a module type to a resource key, and the key does not always
                // match the enum name: XC26_8di looks up "XS8ni" and XS4ro looks up "SC10-2roe".
                // Types without a case leave v as it was set above.
                switch (vr)
                {
                    case ModuleType.RC26_2:
                        v = "XC26-2";
                        break;
                    case ModuleType.RC26_2d:
                        v = "XC26-2d";
                        break;
                    case ModuleType.RC26_2e:
                        v = "XC26-2e";
                        break;
                    case ModuleType.RC26_2de:
                        v = "XC26-2de";
                        break;
                    case ModuleType.RS26_2:
                        v = "CALVAVO-2";
                        break;
                    case ModuleType.RS26_2d:
                        v = "CALVAVO-2d";
                        break;
                    case ModuleType.RS26_2e:
                        v = "CALVAVO-2e";
                        break;
                    case ModuleType.RS26_2evm:
                        v = "SC26-2evm";
                        break;
                    case ModuleType.RS26_2de:
                        v = "CALVAVO-2de";
                        break;
                    case ModuleType.RS26_isdd:
                        v = "CALVAVO-isdd";
                        break;
                    case ModuleType.XC26_8di:
                        v = "XS8ni";
                        break;
                    case ModuleType.XS8si:
                        v = "XS8si";
                        break;
                    case ModuleType.XS16si:
                        v = "XS16si";
                        break;
                    case ModuleType.XS2so:
                        v = "XS2so";
                        break;
                    case ModuleType.XS4so:
                        v = "XS4so";
                        break;
                    case ModuleType.XS1ro:
                        v = "XS1ro";
                        break;
                    case ModuleType.XS2ro:
                        v = "XS2ro";
                        break;
                    case ModuleType.XS4ro:
                        v = "SC10-2roe";
                        break;
                    case ModuleType.XSEcat:
                        v = "Ethercat";
                        break;
                }

                // If Application.Current is null, the member access throws NullReferenceException;
                // the empty catch swallows it, so the method falls through and returns the empty
                // string.
                try
                {
                    // TryFindResource returns null rather than throwing when the key is absent, so
                    // an unregistered key reaches the null check below and gets the "NoImage"
                    // fallback.
                    DataTemplate template = ((DataTemplate)Application.Current.TryFindResource(v));
                    if(template == null)
                    {
                        template = ((DataTemplate)Application.Current.TryFindResource("NoImage"));
                        return template;
                    }
                    return template;
                }
                catch (NullReferenceException)
                {                                                            
                }
            }

            return "";
        }

        /// <summary>
        /// Only one-way conversion is supported; a binding that pushes a value back from the target
        /// gets NotImplementedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
