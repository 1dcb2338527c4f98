using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALVAVO.Device;
using CALVAVO.GaldeNo;
using CALVAVO.Language;
using CALVAVO.ViewModel.Text;
using log4net;

namespace CALVAVO.ViewModel.Communication
{
    /// <summary>
    /// A progress report: how far a job is, in percent, and a text telling the step.
    /// </summary>
    public class ProgressReportArg : EventArgs
    {
        public ProgressReportArg(int percent, string text)
        {
            Percent = percent;
            Text = text;
        }

        public int Percent { get; private set; }

        public string Text { get; private set; }
    }

    /// <summary>
    /// How a job ended: Success, and the step it ended on (CompletionInfo).
    /// </summary>
    public class CommProgressCompletedEventArgs : EventArgs
    {
        public CommProgressCompletedEventArgs(ServiceCompletionInfo completionInfo)
        {
            CompletionInfo = completionInfo;
        }

        public bool Success
        {
            get { return CompletionInfo.CompletionType == ServiceCompletionType.Completed; }
        }

        public ServiceCompletionInfo CompletionInfo { get; private set; }
    }

    /// <summary>
    /// How a job ended, with what it produced (Result; the type's default when it failed).
    /// </summary>
    public class CommProgressCompletedEventArgs<T> : CommProgressCompletedEventArgs
    {
        public CommProgressCompletedEventArgs(T result, ServiceCompletionInfo completionInfo) : base(completionInfo)
        {
            Result = result;
        }

        public T Result { get; private set; }
    }

    /// <summary>
    /// A controller job that runs on a worker thread and reports its steps.
    /// <para>
    /// Completion: the callers attach their handlers after the call that started the job has
    /// returned, so the job may well be over by then. A handler attached after the end is
    /// therefore called at once, on the attaching thread, with the stored outcome; the handlers
    /// attached before the end are called once the job ends, through ViewModelBase.BeginInvoke
    /// (on the UI thread in the program, on the worker where no WPF program runs). Each handler
    /// is called exactly once. ProgressChanged goes the same way as the end, without replay.
    /// </para>
    /// </summary>
    public abstract class CommProgress
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(CommProgress));

        private readonly object _sync = new object();
        private readonly List<KeyValuePair<Delegate, Action<CommProgressCompletedEventArgs>>> _handlers = new List<KeyValuePair<Delegate, Action<CommProgressCompletedEventArgs>>>();
        private CommProgressCompletedEventArgs _completion;

        /// <summary>Raised for each step the job begins.</summary>
        public event EventHandler<ProgressReportArg> ProgressChanged;

        /// <summary>Raised once when the job ends, whatever it produces (see the class remarks).</summary>
        public event EventHandler<CommProgressCompletedEventArgs> Ended
        {
            add { AddHandler(value, e => value(this, e)); }
            remove { RemoveHandler(value); }
        }

        /// <summary>The step under way, or the last one.</summary>
        public ServiceType CurrentServiceType { get; private set; }

        /// <summary>Marks the start of a step and reports it with the step's text.</summary>
        internal void Step(ServiceType serviceType, int percent)
        {
            Step(serviceType, percent, TextVM.FromServiceType(serviceType));
        }

        /// <summary>Marks the start of a step and reports it with the text given.</summary>
        internal void Step(ServiceType serviceType, int percent, TextVM text)
        {
            CurrentServiceType = serviceType;
            var arg = new ProgressReportArg(percent, text.Translate(Translations.GetCultureInfo()));
            EventHandler<ProgressReportArg> handler = ProgressChanged;
            if (handler != null)
            {
                ViewModelBase.BeginInvoke(() => handler(this, arg));
            }
        }

        protected void AddHandler(Delegate key, Action<CommProgressCompletedEventArgs> call)
        {
            CommProgressCompletedEventArgs completion;
            lock (_sync)
            {
                completion = _completion;
                if (completion == null)
                {
                    _handlers.Add(new KeyValuePair<Delegate, Action<CommProgressCompletedEventArgs>>(key, call));
                    return;
                }
            }
            call(completion);
        }

        protected void RemoveHandler(Delegate key)
        {
            lock (_sync)
            {
                int index = _handlers.FindLastIndex(h => Equals(h.Key, key));
                if (index >= 0)
                {
                    _handlers.RemoveAt(index);
                }
            }
        }

        /// <summary>Stores the outcome and calls the handlers attached so far.</summary>
        protected void Complete(CommProgressCompletedEventArgs completion)
        {
            List<Action<CommProgressCompletedEventArgs>> calls;
            lock (_sync)
            {
                _completion = completion;
                calls = _handlers.Select(h => h.Value).ToList();
                _handlers.Clear();
            }
            if (!completion.Success)
            {
                _log.ErrorFormat("Job ended on {0}: {1} ({2})", completion.CompletionInfo.ServiceType, completion.CompletionInfo.CompletionType, completion.CompletionInfo.ResultCode);
            }
            if (calls.Count > 0)
            {
                ViewModelBase.BeginInvoke(() =>
                {
                    foreach (var call in calls)
                    {
                        call(completion);
                    }
                });
            }
        }
    }

    /// <summary>
    /// A controller job that produces a T (BatchResult) when it succeeds.
    /// </summary>
    public class CommProgress<T> : CommProgress
    {
        private T _batchResult;

        private CommProgress()
        {
        }

        /// <summary>Raised once when the job ends (see CommProgress).</summary>
        public event EventHandler<CommProgressCompletedEventArgs<T>> Completed
        {
            add { AddHandler(value, e => value(this, (CommProgressCompletedEventArgs<T>)e)); }
            remove { RemoveHandler(value); }
        }

        /// <summary>What the job produced; the type's default until it succeeded.</summary>
        public T BatchResult
        {
            get { return _batchResult; }
        }

        /// <summary>
        /// Starts the job on a worker thread. The job reports its steps through Step and throws
        /// ServiceFailureException to end on a failed step; any other exception ends it as
        /// EXCEPTION on the step under way.
        /// </summary>
        internal static CommProgress<T> Start(Func<CommProgress<T>, T> job)
        {
            var progress = new CommProgress<T>();
            Task.Run(() => progress.Run(job));
            return progress;
        }

        private void Run(Func<CommProgress<T>, T> job)
        {
            CommProgressCompletedEventArgs<T> completion;
            try
            {
                T result = job(this);
                _batchResult = result;
                completion = new CommProgressCompletedEventArgs<T>(result, new ServiceCompletionInfo(CurrentServiceType, ServiceCompletionType.Completed, ResultCode.Success));
            }
            catch (ServiceFailureException e)
            {
                completion = new CommProgressCompletedEventArgs<T>(default(T), e.Info);
            }
            catch (Exception e)
            {
                completion = new CommProgressCompletedEventArgs<T>(default(T), new ServiceCompletionInfo(CurrentServiceType, ServiceCompletionType.EXCEPTION, ResultCode.GeneralError, e));
            }
            Complete(completion);
        }
    }
}
