/*
 * Feeds three state frames to a FunctionalMonitor built from a new SC26_2de project and records
 * the element and timer events it raises. The third frame repeats the second, so it shows that an
 * unchanged frame raises nothing. Because LogTimingData is set, the monitor keeps a capture, which
 * GenerateBannerScopeCapture returns as a stream of comma-separated lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALVAVO.Device;
using CALVAVO.GaldeNo;
using CALVAVO.Model;
using CALVAVO.Model.Services;
using CALVAVO.Tests.Model;
using Xunit;

namespace CALVAVO.Tests.Services
{
    /// <summary>The monitor raises events only for what a state frame changed, and keeps the timing.</summary>
    public class LiveMonitorTests
    {
        [Fact]
        public void ChangesOnlyAreRaisedAndAStoppedTimerIsReportedOnce()
        {
            Project project = ProjectFactory.NewProject(ModuleType.SC26_2de);
            var monitor = new FunctionalMonitor(project) { LogTimingData = true };
            var elements = new List<string>();
            var timers = new List<TimeSpan>();
            monitor.StateChangedElement += (s, e) => elements.Add(e.TargetElement.FullName + (e.BitStateLive ? "=1" : "=0"));
            monitor.StateChangedTimer += (s, e) => timers.Add(e.ElementTimer.Time);

            var timer = new LiveTimer { Element = 1, Type = DelayType.ON_DELAY, Left = TimeSpan.FromMilliseconds(300) };
            monitor.Apply(State(new byte[] { 0, 1 }, timer));
            monitor.Apply(State(new byte[] { 0, 3 }));
            monitor.Apply(State(new byte[] { 0, 3 }));

            // The first frame reports both outputs. The second reports only SO2, the one that
            // changed. The third, equal to the second, adds nothing.
            Assert.Equal(new[] { "M0:SO1=0", "M0:SO2=0", "M0:SO2=1" }, elements);
            // The timer is reported with its 300 ms left while the first frame carries it. It is
            // reported once more as zero when the second frame drops it, and never again.
            Assert.Equal(new[] { TimeSpan.FromMilliseconds(300), TimeSpan.Zero }, timers);
            // Empty lines are removed so that indexes count only header and data rows.
            string[] lines = new StreamReader(monitor.GenerateBannerScopeCapture()).ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("Time (ms),M0:SO1,M0:SO2", lines[0]);
            // Row 3 is the third data row, after the header, and ends with the values the last
            // frame held.
            Assert.EndsWith(",0,1", lines[3]);
        }

        /// <summary>
        /// Every other array is left empty so that frames differ only in their elements and timers.
        /// </summary>
        private static LiveState State(byte[] elements, params LiveTimer[] timers)
        {
            return new LiveState
            {
                Terminals = new bool[0], Elements = elements, Connections = new bool[0], Timers = timers,
                LockoutLogRecords = new FaultLogRecord[0], IsdChannels = new IsdChannelInfo[0]
            };
        }
    }
}
