/*
 * Tests the weak subscription helpers. A handler added through PropertyChangedWeakSubscribe should
 * stop once its target is collected, and a handler added through a WeakEventInfo should stop once
 * its Scope is disposed. Source raises both kinds of event and counts the handlers left on
 * PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CALVAVO.Common.WeakEvents;
using Xunit;

namespace CALVAVO.Tests.Common
{
    public class WeakEventsTests
    {
        [Fact]
        public void WeakSubscriptionStopsOnceItsTargetIsCollected()
        {
            var source = new Source();
            // A one-element array lets the handler built inside Subscribe count calls into memory
            // this test can still read.
            var calls = new int[1];
            Subscribe(source, calls);

            // Collecting twice, with a wait for finalizers in between, lets the target made inside
            // Subscribe be reclaimed before the event is raised.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            source.RaisePropertyChanged();

            Assert.Equal(0, calls[0]);
            // The dead subscription should be taken off the source altogether, not just skipped.
            Assert.Equal(0, source.PropertyChangedHandlers);
        }

        [Fact]
        public void WeakSubscriptionStopsOnceItsScopeIsDisposed()
        {
            var source = new Source();
            var target = new object();
            var calls = 0;
            Scope scope = Source.UpdatedEventInfo.WeakSubscribe(source, target, (t, s, e) => calls++);

            source.RaiseUpdated();
            scope.Dispose();
            source.RaiseUpdated();

            Assert.Equal(1, calls);
            // Keeps the target alive, so the second raise is silenced by Dispose and not by
            // collection.
            GC.KeepAlive(target);
        }

        /// <summary>
        /// NoInlining keeps the target Subscribe creates out of the test method's own frame, so
        /// nothing there holds it alive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Subscribe(Source source, int[] calls)
        {
            source.PropertyChangedWeakSubscribe(new object(), (t, s, e) => calls[0]++);
        }

        private class Source : INotifyPropertyChanged
        {
            public static readonly WeakEventInfo<Source> UpdatedEventInfo =
                new WeakEventInfo<Source>((s, h) => s.Updated += h, (s, h) => s.Updated -= h);

            public event PropertyChangedEventHandler PropertyChanged;

            public event EventHandler Updated;

            public int PropertyChangedHandlers
            {
                get { return PropertyChanged == null ? 0 : PropertyChanged.GetInvocationList().Length; }
            }

            public void RaisePropertyChanged()
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("X"));
            }

            public void RaiseUpdated()
            {
                Updated?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
