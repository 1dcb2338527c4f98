using System.Collections.Generic;
using System.Windows.Input;

namespace CALVAVO.Common.WPF
{
    /// <summary>
    /// The mouse shows the busy cursor while any requestor is registered, over the whole
    /// application.
    /// </summary>
    public static class MouseUtilities
    {
        private static readonly HashSet<object> _busyCursorRequestors = new HashSet<object>();

        /// <summary>
        /// Registering the same requestor twice counts once.
        /// </summary>
        public static void AddBusyCursorRequestor(object requestor)
        {
            _busyCursorRequestors.Add(requestor);
            UpdateCursor();
        }

        /// <summary>
        /// Removing a requestor that is not registered changes nothing.
        /// </summary>
        public static void RemoveBusyCursorRequestor(object requestor)
        {
            _busyCursorRequestors.Remove(requestor);
            UpdateCursor();
        }

        private static void UpdateCursor()
        {
            Mouse.OverrideCursor = _busyCursorRequestors.Count > 0 ? Cursors.Wait : null;
        }
    }
}
