/*
 * Shows a busy cursor while the dependency property named LoadedPending is non-null. The control
 * registers with MouseUtilities when the property is set and unregisters when it is cleared,
 * logging the load time when info logging is on.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using CALVAVO.Common.WPF;

namespace CALVAVO.Controls {
    public class ContentLoadingBusyCursor : ContentControl {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ContentLoadingBusyCursor));

        private Stopwatch _stopWatch;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
            if (e.Property.Name == "LoadedPending") {
                if (e.NewValue!=null) {
                    MouseUtilities.AddBusyCursorRequestor(this);

                    if (_log.IsInfoEnabled) {
                        _stopWatch = new Stopwatch();
                        _stopWatch.Start();
                    }
                } else {
                    // The stopwatch exists only if info logging was on when loading began, so it
                    // is null-checked.
                    if (_log.IsInfoEnabled && _stopWatch!=null) {
                        _stopWatch.Stop();
                        _log.InfoFormat("Time Loading: {0}ms", _stopWatch.ElapsedMilliseconds);
                        _stopWatch = null;
                    }

                    MouseUtilities.RemoveBusyCursorRequestor(this);
                }
            }
            base.OnPropertyChanged(e);
        }
    }
}
