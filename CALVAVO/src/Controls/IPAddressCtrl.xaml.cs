/*
 * WPF control that exposes the four parts of an address as int dependency properties, each paired
 * with a string dependency property for text entry. A change callback on each int writes its text
 * form into the matching string property. A callback on each string parses the text back into the
 * int, so a binding to either side keeps both in step. The loop between the two ends because WPF
 * runs a change callback only when the value actually changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace CALVAVO.Controls
{
    /// <summary>
    /// Holds four int octets. Each has a string counterpart for text entry; setting either one sets
    /// the other.
    /// </summary>
    public class IPAddressCtrl : Control
    {
        /// <summary>
        /// Example: setting Octet1 to 5 writes "5"; parsing "5" yields 5, which equals the current
        /// value, so no further callback runs.
        /// </summary>
        public static readonly DependencyProperty Octet1Property = DependencyProperty.Register("Octet1", typeof(int), typeof(IPAddressCtrl), new PropertyMetadata(0, (d, e) => d.SetValue(Octet1StringProperty, e.NewValue.ToString())));
        public static readonly DependencyProperty Octet2Property = DependencyProperty.Register("Octet2", typeof(int), typeof(IPAddressCtrl), new PropertyMetadata(0, (d, e) => d.SetValue(Octet2StringProperty, e.NewValue.ToString())));
        public static readonly DependencyProperty Octet3Property = DependencyProperty.Register("Octet3", typeof(int), typeof(IPAddressCtrl), new PropertyMetadata(0, (d, e) => d.SetValue(Octet3StringProperty, e.NewValue.ToString())));
        public static readonly DependencyProperty Octet4Property = DependencyProperty.Register("Octet4", typeof(int), typeof(IPAddressCtrl), new PropertyMetadata(0, (d, e) => d.SetValue(Octet4StringProperty, e.NewValue.ToString())));

        /// <summary>
        /// Text is normalised through the int: "07" sets Octet1 to 7, and its callback writes "7"
        /// back. Unparsable text such as "abc" sets 0 and becomes "0", unless the int was already
        /// 0; then no change fires and the text stays as typed.
        /// </summary>
        public static readonly DependencyProperty Octet1StringProperty = DependencyProperty.Register("Octet1String", typeof(string), typeof(IPAddressCtrl), new PropertyMetadata("0", (d, e) => d.SetValue(Octet1Property, ParseOctet((string)e.NewValue))));
        public static readonly DependencyProperty Octet2StringProperty = DependencyProperty.Register("Octet2String", typeof(string), typeof(IPAddressCtrl), new PropertyMetadata("0", (d, e) => d.SetValue(Octet2Property, ParseOctet((string)e.NewValue))));
        public static readonly DependencyProperty Octet3StringProperty = DependencyProperty.Register("Octet3String", typeof(string), typeof(IPAddressCtrl), new PropertyMetadata("0", (d, e) => d.SetValue(Octet3Property, ParseOctet((string)e.NewValue))));
        public static readonly DependencyProperty Octet4StringProperty = DependencyProperty.Register("Octet4String", typeof(string), typeof(IPAddressCtrl), new PropertyMetadata("0", (d, e) => d.SetValue(Octet4Property, ParseOctet((string)e.NewValue))));


        public IPAddressCtrl()
        {
        }

        /// <summary>
        /// The parse rule of the OctetNString properties, for their setters and their dependency
        /// properties alike.
        /// </summary>
        private static int ParseOctet(string value)
        {
            int octet;
            // No range is applied: "300" gives 300 and "-1" gives -1, while null or empty text
            // gives 0.
            return int.TryParse(value, out octet) ? octet : 0;
        }

        public int Octet1
        {
            get { return (int)GetValue(Octet1Property); }
            set { SetValue(Octet1Property, value); }
        }

        public int Octet2
        {
            get { return (int)GetValue(Octet2Property); }
            set { SetValue(Octet2Property, value); }
        }

        public int Octet3
        {
            get { return (int)GetValue(Octet3Property); }
            set { SetValue(Octet3Property, value); }
        }

        public int Octet4
        {
            get { return (int)GetValue(Octet4Property); }
            set { SetValue(Octet4Property, value); }
        }

        /// <summary>
        /// This CLR wrapper reads the int, not the string dependency property. Its setter goes
        /// through Octet1, whose callback then updates Octet1StringProperty.
        /// </summary>
        public string Octet1String
        {
            get 
            { 
                return Octet1.ToString(); 
            }
            set 
            {
                Octet1 = ParseOctet(value);
            }
        }

        public string Octet2String
        {
            get { return Octet2.ToString(); }
            set
            {
                Octet2 = ParseOctet(value);
            }
        }

        public string Octet3String
        {
            get { return Octet3.ToString(); }
            set
            {
                Octet3 = ParseOctet(value);
            }
        }

        public string Octet4String
        {
            get { return Octet4.ToString(); }
            set
            {
                Octet4 = ParseOctet(value);
            }
        }
    }
}
