using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using log4net;
using CALVAVO.Language;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Messages;

namespace CALVAVO.ViewModel
{
    /// <summary>
    /// The base of every view model. It stands in CALVAVO.ViewModel so that it wins over MVVM
    /// Light's class of the same name in files that import GalaSoft.MvvmLight.
    /// </summary>
    public abstract class ViewModelBase : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// The root view model that shares this view model's messenger.
        /// </summary>
        public RootVM RootVM
        {
            get { return RootVM.Find(MessengerInstance); }
        }

        /// <summary>
        /// Runs the action on the program's UI thread and waits for it; where no WPF program runs
        /// (tests, command-line conversions), the action runs inline.
        /// </summary>
        public static void Invoke(Action action)
        {
            if (IsWpfLoaded)
                DispatcherInvoke(action);
            else
                action();
        }

        /// <summary>
        /// Queues the action on the program's UI thread; where no WPF program runs, the action
        /// runs inline.
        /// </summary>
        public static void BeginInvoke(Action action)
        {
            if (IsWpfLoaded)
                DispatcherBeginInvoke(action);
            else
                action();
        }

        /// <summary>
        /// Lets the UI thread render what is queued before the caller goes on.
        /// </summary>
        public void AllowUIToUpdate()
        {
            if (IsWpfLoaded)
                DispatcherRender();
        }

        public static string GetTranslatedString(TextKey key, CultureInfo culture = null)
        {
            return Translations.Current[culture ?? Translations.GetCultureInfo()][key];
        }

        /// <summary>
        /// Logs how long the section takes; use it in a using block.
        /// </summary>
        public static IDisposable EnterTimedSection(ILog log, string name)
        {
            return new TimedSection(log, name);
        }

        public void ShowDialog(DialogBase dialog)
        {
            MessengerInstance.Send(new ShowDialogMessage(dialog));
        }

        // PresentationFramework is only touched once a WPF program has loaded it, and the
        // dispatcher calls stand in methods of their own, which run only then.
        private static bool IsWpfLoaded
        {
            get { return AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "PresentationFramework"); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DispatcherInvoke(Action action)
        {
            Dispatcher dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DispatcherBeginInvoke(Action action)
        {
            Dispatcher dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null)
                action();
            else
                dispatcher.BeginInvoke(action);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DispatcherRender()
        {
            Dispatcher dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher != null && dispatcher.CheckAccess())
                dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }

        private sealed class TimedSection : IDisposable
        {
            private readonly ILog _log;
            private readonly string _name;
            private readonly Stopwatch _watch = Stopwatch.StartNew();

            public TimedSection(ILog log, string name)
            {
                _log = log;
                _name = name;
            }

            public void Dispose()
            {
                _log.DebugFormat("{0} took {1} ms", _name, _watch.ElapsedMilliseconds);
            }
        }
    }
}
