/*
 * Formats a TimeSpan as short text in three ranges: milliseconds below one second, seconds below
 * one minute, and minutes with seconds beyond that. Equality and hashing compare both the stored
 * span and the format flag.
 */
using System;
using System.Globalization;
using CALVAVO.Language;

namespace CALVAVO.ViewModel.Text
{
    public class TimeSpanTextVM : TextVM
    {
        private readonly TimeSpan _timeSpan;
        private readonly bool _longFormat;

        public TimeSpanTextVM(TimeSpan timeSpan, bool longFormat = false)
        {
            _timeSpan = timeSpan;
            _longFormat = longFormat;
        }

        public override String Translate(CultureInfo culture)
        {
            // Below one second only the milliseconds component shows, so 250 ms gives "250 ms".
            if (_timeSpan.TotalSeconds < 1)
            {
                return String.Format("{0} ms", _timeSpan.Milliseconds);
            }

            // The fraction is formatted with the culture passed in, then trimmed to e.g. ".25"
            // for 250 ms.
            String ms = (_timeSpan.Milliseconds > 0 ? (_timeSpan.Milliseconds / 1000.0).ToString(culture) : "");

            // Leading zeros are removed, so "0.25" becomes ".25"; when the milliseconds are zero
            // the string is already empty and whole seconds show no fraction.
            while (ms.StartsWith("0"))
            {
                ms = ms.Substring(1);
            }

            while (ms.EndsWith("0"))
            {
                ms = ms.Substring(0, ms.Length - 1);
            }

            // In the seconds range, 5.25 s gives "5.25 s" and 5 s gives "5 s".
            if (_timeSpan.TotalMinutes < 1)
            {
                return String.Format("{0}{1} s", _timeSpan.Seconds, ms);
            }

            // The minutes come from the whole of TotalMinutes, not the minutes component, so hours
            // fold in: 1 h 2 min 5.25 s gives "62:05.25 m".
            return String.Format("{2}:{0}{1} m", _timeSpan.Seconds.ToString("D2"), ms, Math.Floor(_timeSpan.TotalMinutes));            
        }

        public static bool operator ==(TimeSpanTextVM a, TimeSpanTextVM b)
        {
            if ((object)a == (object)b)
                return true;

            if (((object)a == null))
            {
                return false;
            }

            if (((object)b == null))
            {
                return false;
            }

            return a._timeSpan == b._timeSpan && a._longFormat == b._longFormat;
        }

        public static bool operator !=(TimeSpanTextVM a, TimeSpanTextVM b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            TimeSpanTextVM other = obj as TimeSpanTextVM;
            if (other == null)
            {
                return false;
            }

            // The exact-type check stops a subclass instance from equalling a plain
            // TimeSpanTextVM.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            return (this == other);                
        }

        public override int GetHashCode()
        {
            // Mixes the same two fields that == compares, so equal objects get equal hashes.
            int hash = 8845;
            unchecked
            {
                hash = hash * 23 + _timeSpan.GetHashCode();
                hash = hash * 23 + _longFormat.GetHashCode();
            }

            return hash;
        }
    }
}
