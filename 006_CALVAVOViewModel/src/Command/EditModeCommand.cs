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
        private bool _isLive;

        public EditModeCommand(IMessenger messenger, Action execute)
            : this(messenger, execute, null)
        {
        }

        public EditModeCommand(IMessenger messenger, Action execute, Func<bool> canExecute)
            : base(execute, canExecute)
        {
            var root = RootVM.Find(messenger);
            _isLive = root != null && root.IsLiveMode;
            messenger.Register<DeviceStateChangedMessage>(this, OnDeviceStateChanged);
        }

        public override bool CanExecute(object parameter)
        {
            return !_isLive && base.CanExecute(parameter);
        }

        private void OnDeviceStateChanged(DeviceStateChangedMessage message)
        {
            if (_isLive != message.IsLive)
            {
                _isLive = message.IsLive;
                RaiseCanExecuteChanged();
            }
        }
    }

    /// <summary>
    /// The EditModeCommand whose action takes the command parameter, cast to T.
    /// </summary>
    public class EditModeCommand<T> : StandardCommand<T>
    {
        private bool _isLive;

        public EditModeCommand(IMessenger messenger, Action<T> execute)
            : base(execute)
        {
            var root = RootVM.Find(messenger);
            _isLive = root != null && root.IsLiveMode;
            messenger.Register<DeviceStateChangedMessage>(this, OnDeviceStateChanged);
        }

        public override bool CanExecute(object parameter)
        {
            return !_isLive && base.CanExecute(parameter);
        }

        private void OnDeviceStateChanged(DeviceStateChangedMessage message)
        {
            if (_isLive != message.IsLive)
            {
                _isLive = message.IsLive;
                RaiseCanExecuteChanged();
            }
        }
    }
}
