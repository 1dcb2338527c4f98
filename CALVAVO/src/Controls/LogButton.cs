/*
 * Button that writes its measure and arrange sizes to a log4net debug log while keeping the normal
 * button look.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using log4net;

namespace CALVAVO.Controls
{
    public class LogButton : Button
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LogButton));

        public LogButton()
            : base()
        {
            // Points Style at the resource keyed by the Button type, so this subclass picks up the
            // implicit Button style.
            this.SetResourceReference(StyleProperty, typeof(Button));
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size sz = base.MeasureOverride(constraint);
            // The check skips the string formatting when debug logging is off.
            if (_log.IsDebugEnabled)
            {
                _log.DebugFormat("Measure({0}) = {1}", constraint, sz);
            }
            return sz;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size sz = base.ArrangeOverride(arrangeBounds);
            if (_log.IsDebugEnabled)
            {
                _log.DebugFormat("Arrange({0}) = {1}", arrangeBounds, sz);
            }
            return sz;
        }
    }
}
