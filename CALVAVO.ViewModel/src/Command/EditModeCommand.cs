using System;
using GalaSoft.MvvmLight.Messaging;
using CALVAVO.ViewModel.Messages;

namespace CALVAVO.ViewModel.Command
{
    /// <summary>
    /// A command that acts on the configuration being edited: editing an object, reading or
    /// writing the controller's configuration. It listens on the messenger of the view model that
    /// made it for the live state (DeviceStateChangedMessage): in live mode the configuration is
    /// only watched, so the command cannot execute, and one made during live mode starts locked;
    /// otherwise it behaves as a StandardCommand.
    /// </summary>
    public class EditModeCommand : StandardCommand
    {
        private readonly LiveState _live;

        public EditModeCommand(IMessenger messenger, Action execute)
            : this(messenger, execute, null)
        {
        }

        public EditModeCommand(IMessenger messenger, Action execute, Func<bool> canExecute)
            : base(execute, canExecute)
        {
            _live = new LiveState(messenger, RaiseCanExecuteChanged);
        }

        public override bool CanExecute(object parameter)
        {
            return !_live.IsLive && base.CanExecute(parameter);
        }
    }

    /// <summary>
    /// The EditModeCommand whose action takes the command parameter, cast to T.
    /// </summary>
    public class EditModeCommand<T> : StandardCommand<T>
    {
        private readonly LiveState _live;

        public EditModeCommand(IMessenger messenger, Action<T> execute)
            : base(execute)
        {
            _live = new LiveState(messenger, RaiseCanExecuteChanged);
        }

        public override bool CanExecute(object parameter)
        {
            return !_live.IsLive && base.CanExecute(parameter);
        }
    }

    /// <summary>
    /// The live state an EditModeCommand follows on its messenger: RootVM's at the start, then
    /// each DeviceStateChangedMessage; the command is told when it turns.
    /// </summary>
    internal sealed class LiveState
    {
        private readonly Action _changed;

        public LiveState(IMessenger messenger, Action changed)
        {
            _changed = changed;
            var root = RootVM.Find(messenger);
            IsLive = root != null && root.IsLiveMode;
            messenger.Register<DeviceStateChangedMessage>(this, OnDeviceStateChanged);
        }

        public bool IsLive { get; private set; }

        private void OnDeviceStateChanged(DeviceStateChangedMessage message)
        {
            if (IsLive != message.IsLive)
            {
                IsLive = message.IsLive;
                _changed();
            }
        }
    }
}
