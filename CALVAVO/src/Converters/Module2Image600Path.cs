/*
 * Turns a ModuleType into the resource path of its large black-and-white image for one-way WPF
 * bindings, using one switch and no shared state. Convert checks the value's type, picks a path
 * and returns it, while ConvertBack throws, so data only flows from source to target.
 */
using System;
using System.Windows.Data;
using CALVAVO.Device;

namespace CALVAVO.Converters
{
    /// <summary>
    /// Maps a ModuleType to the path of its large black-and-white image. The result is always a
    /// string, so it can feed an image source binding.
    /// </summary>
    public class Module2Image600Path : IValueConverter
    {
        #region IValueConverter Members
      

        /// <summary>
        /// targetType, parameter and culture are ignored, so a given ModuleType yields the same
        /// path in every binding and UI language.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null and non-ModuleType values give the empty string.
            if (value is ModuleType)
            {
                // The is check above means this unbox cannot fail.
                ModuleType vr = (ModuleType)value;

                // Starting empty gives unlisted types the same result as non-ModuleType input, so
                // callers see one value for "no image".
                string v = "";

                // The paths are relative to the application's resource root and must match the
                // image file names exactly, including case-sensitive mixed spellings like
                // "SX26-ISDd". Types not listed keep an empty path.
                switch (vr)
                {
                    // The RC26 variants use SC26 file names; for example, RC26_2d gives
                    // "SC26-2d_BW.png".
                    case ModuleType.RC26_2:
                        v = "/Images/Modules/600/SC26-2_BW.png";
                        break;
                    case ModuleType.RC26_2d:
                        v = "/Images/Modules/600/SC26-2d_BW.png";
                        break;
                    case ModuleType.RC26_2e:
                        v = "/Images/Modules/600/SC26-2e_BW.png";
                        break;
                    case ModuleType.RC26_2de:
                        v = "/Images/Modules/600/SC26-2de_BW.png";
                        break;
                    // Most RS26 variants use CALVAVO file names, but RS26_isdd and RS26_2evm
                    // further down map to SX26 and SC26 files instead.
                    case ModuleType.RS26_2:
                        v = "/Images/Modules/600/CALVAVO-2_BW.png";
                        break;
                    case ModuleType.RS26_2d:
                        v = "/Images/Modules/600/CALVAVO-2d_BW.png";
                        break;
                    case ModuleType.RS26_2e:
                        v = "/Images/Modules/600/CALVAVO-2e_BW.png";
                        break;
                    case ModuleType.RS26_2de:
                        v = "/Images/Modules/600/CALVAVO-2de_BW.png";
                        break;
                    case ModuleType.RS26_isdd:
                        v = "/Images/Modules/600/SX26-ISDd_BW.png";
                        break;
                    case ModuleType.XSEcat:
                        v = "/Images/Modules/600/XSECAT_BW.png";
                        break;
                    case ModuleType.RS26_2evm:
                        v = "/Images/Modules/600/SC26-2evm_BW.png";
                        break;
                    // XC26_8di shares its image name with XS8ni, so renaming either the enum
                    // member or the file breaks only this case.
                    case ModuleType.XC26_8di:
                        v = "/Images/Modules/600/XS8ni_BW.png";
                        break;
                    case ModuleType.XS8si:
                        v = "/Images/Modules/600/XS8si_BW.png";
                        break;
                    case ModuleType.XS16si:
                        v = "/Images/Modules/600/XS16si_BW.png";
                        break;
                    case ModuleType.XS2so:
                        v = "/Images/Modules/600/XS2so_BW.png";
                        break;
                    case ModuleType.XS4so:
                        v = "/Images/Modules/600/XS4so_BW.png";
                        break;
                    case ModuleType.XS1ro:
                        v = "/Images/Modules/600/XS1ro_BW.png";
                        break;
                    case ModuleType.XS2ro:
                        v = "/Images/Modules/600/XS2ro_BW.png";
                        break;
                    // XS4ro points at the SC10-2roe image, not at a file named after itself.
                    case ModuleType.XS4ro:
                        v = "/Images/Modules/600/SC10-2roe_BW.png";
                        break;

                }            

                // No file check is made, so a listed path whose image is missing is still
                // returned.
                return v;
            }

            return "";
        }

        /// <summary>
        /// Only one-way bindings are supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any binding that writes back from the target will throw here when the target value
            // changes.
            throw new NotImplementedException();
        }

        #endregion
    }
}
