using System;
using GalaSoft.MvvmLight.Messaging;

namespace CALVAVO.ViewModel.Command
{
    /// <summary>
    /// A command that acts on the configuration being edited: editing an object, reading or
    /// writing the controller's configuration. It also keeps the messenger of the view model that
    /// made it, the channel on which the program's editing state (for example live mode, in which
    /// the configuration is only watched) is announced; otherwise it behaves as a StandardCommand.
    /// </summary>
    public class EditModeCommand : StandardCommand
    {
        public EditModeCommand(IMessenger messenger, Action execute)
            : this(messenger, execute, null)
        {
        }

        public EditModeCommand(IMessenger messenger, Action execute, Func<bool> canExecute)
            : base(execute, canExecute)
        {
            Messenger = messenger;
        }

        /// <summary>
        /// The messenger of the view model that made the command.
        /// </summary>
        protected IMessenger Messenger { get; private set; }
    }

    /// <summary>
    /// The EditModeCommand whose action takes the command parameter, cast to T.
    /// </summary>
    public class EditModeCommand<T> : StandardCommand<T>
    {
        public EditModeCommand(IMessenger messenger, Action<T> execute)
            : base(execute)
        {
            Messenger = messenger;
        }

        /// <summary>
        /// The messenger of the view model that made the command.
        /// </summary>
        protected IMessenger Messenger { get; private set; }
    }
}
