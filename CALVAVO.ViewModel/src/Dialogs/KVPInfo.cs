using System;
using System.Collections.Generic;
using System.Globalization;
using CALVAVO.Device;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Property;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel
{
    /// <summary>
    /// One key/value row of a table of information, such as a KVPGridDialogVM or the info panel's
    /// property list.
    /// </summary>
    public class KVPInfo
    {
        /// <summary>
        /// Where a row list is shown; it decides which properties FromProperties lists.
        /// </summary>
        public enum KVPLocation
        {
            /// <summary>
            /// The info panel's short list: the properties whose value reads as one line of text
            /// (texts, yes/no settings, numbers and choices).
            /// </summary>
            QuickView
        }

        /// <summary>
        /// The property is the one the row shows; null when the row shows something else.
        /// </summary>
        public KVPInfo(TextVM key, TextVM value, Base property)
        {
            Key = key;
            Value = value;
            Property = property;
        }

        public TextVM Key { get; private set; }

        public TextVM Value { get; private set; }

        public Base Property { get; private set; }

        /// <summary>
        /// A row per property of the owner that belongs at the location, in the owner's order. The
        /// key is the property type's name, the value the property's value as it is now.
        /// </summary>
        public static IEnumerable<KVPInfo> FromProperties(Owner owner, KVPLocation location)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            foreach (Base property in owner)
            {
                TextVM value = ValueText(property);
                if (value != null)
                {
                    yield return new KVPInfo(TextVM.FromPropertyType(property.Type), value, property);
                }
            }
        }

        /// <summary>
        /// Null for a property whose value does not read as one line of text.
        /// </summary>
        private static TextVM ValueText(Base property)
        {
            var text = property as TextString;
            if (text != null)
            {
                return new StringTextVM(text.Value ?? string.Empty);
            }

            var boolean = property as Model.Property.Boolean;
            if (boolean != null)
            {
                return TextVM.FromTextKey(boolean.Value ? TextKey.BOOL_YES : TextKey.BOOL_NO);
            }

            var integer = property as Integer;
            if (integer != null)
            {
                return new StringTextVM(integer.Value.ToString(CultureInfo.InvariantCulture));
            }

            Type type = property.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ChoiceList<>))
            {
                object choice = type.GetProperty("Value").GetValue(property, null);
                if (choice is CircuitType)
                {
                    return TextVM.FromCircuitType((CircuitType)choice);
                }

                if (choice is InputClassType)
                {
                    return TextVM.FromInputClassType((InputClassType)choice);
                }

                if (choice is ModuleType)
                {
                    return TextVM.FromModuleType((ModuleType)choice);
                }

                return new StringTextVM(choice == null ? string.Empty : choice.ToString());
            }

            return null;
        }
    }
}
