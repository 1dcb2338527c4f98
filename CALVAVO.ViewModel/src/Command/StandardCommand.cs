using System;
using System.Windows.Input;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Command
{
    /// <summary>
    /// A command that runs an action, optionally guarded by a can-execute test, and carries the
    /// label a button or menu entry shows for it.
    /// </summary>
    public class StandardCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public StandardCommand(Action execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Without a can-execute test (null), the command can always execute.
        /// </summary>
        public StandardCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The text shown for the command; null when the view supplies its own.
        /// </summary>
        public TextVM Label { get; set; }

        /// <summary>
        /// The parameter is ignored.
        /// </summary>
        public virtual bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        /// <summary>
        /// The action runs only while the command can execute; otherwise the call does nothing.
        /// </summary>
        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute();
            }
        }

        /// <summary>
        /// Tells bound controls to ask CanExecute again. The event is raised on the UI thread,
        /// queued there when one runs, so it may be called from any thread.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            ViewModelBase.BeginInvoke(() =>
            {
                var handler = CanExecuteChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            });
        }
    }

    /// <summary>
    /// A command whose action and can-execute test take the command parameter, cast to T; a null
    /// parameter gives default(T).
    /// </summary>
    public class StandardCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public StandardCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Without a can-execute test (null), the command can always execute.
        /// </summary>
        public StandardCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The text shown for the command; null when the view supplies its own.
        /// </summary>
        public TextVM Label { get; set; }

        public virtual bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(Convert(parameter));
        }

        /// <summary>
        /// The action runs only while the command can execute for this parameter.
        /// </summary>
        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(Convert(parameter));
            }
        }

        /// <summary>
        /// Tells bound controls to ask CanExecute again; see StandardCommand.RaiseCanExecuteChanged.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            ViewModelBase.BeginInvoke(() =>
            {
                var handler = CanExecuteChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// A parameter of another type throws InvalidCastException.
        /// </summary>
        private static T Convert(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }
    }
}
