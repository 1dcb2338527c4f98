/*
 * Strips every non-digit from typed text before the Xceed spinner converts it, so "-12" becomes
 * 12.
 */
using System;
using System.Text.RegularExpressions;

namespace CALVAVO.Controls
{
    public class IntegerUpDown : Xceed.Wpf.Toolkit.IntegerUpDown
    {
        protected override Nullable<int> ConvertTextToValue(String text)
        {//Allow only digits.
            String rgx = Regex.Replace(text, @"\D", "");
            return base.ConvertTextToValue(rgx);
        }

    }
}
