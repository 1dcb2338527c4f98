using GalaSoft.MvvmLight;
using System;
using System.Windows.Input;
using CALVAVO.Model;
using System.Collections.Generic;
using CALVAVO.Model.Functional;
using CALVAVO.Model.Element;
using CALVAVO.Model.Property;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Messages;
using CALVAVO.ViewModel.Text;
using System.Linq;

namespace CALVAVO.ViewModel.Info
{
    public abstract partial class InfoviewBase<TModel> : ViewModelBase, IInfoView
    {
        protected readonly TModel _model;
        protected readonly Project _project;

        public InfoviewBase(TModel model, Project project)
        {
            _model = model;
            _project = project;
        }

        public abstract ICommand DeleteCommand { get; }

        private string _name;
        private TextVM _type;
        private IEnumerable<KVPInfo> _properties;
        private EditModeCommand _editCommand;

        /// <summary>
        /// The name of what is shown, heading the panel.
        /// </summary>
        public string Name
        {
            get { return _name; }
            protected set { Set(() => Name, ref _name, value); }
        }

        /// <summary>
        /// What kind of item is shown.
        /// </summary>
        public TextVM Type
        {
            get { return _type; }
            protected set { Set(() => Type, ref _type, value); }
        }

        /// <summary>
        /// The rows of the panel: the properties whose value reads as one line (KVPInfo.QuickView).
        /// </summary>
        public IEnumerable<KVPInfo> Properties
        {
            get { return _properties; }
            protected set { Set(() => Properties, ref _properties, value); }
        }

        /// <summary>
        /// Sends EditObjectMessage for EditItem, whose receiver opens the edit dialog; it cannot
        /// execute where EditItem is null.
        /// </summary>
        public EditModeCommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                {
                    _editCommand = new EditModeCommand(
                        MessengerInstance,
                        () => MessengerInstance.Send(new EditObjectMessage(EditItem)),
                        () => EditItem != null);
                    _editCommand.Label = TextVM.FromTextKey(Language.TextKey.btnEdit);
                }
                return _editCommand;
            }
        }

        /// <summary>
        /// What EditCommand edits: the model shown, unless a panel names another or none (null).
        /// </summary>
        protected virtual object EditItem
        {
            get { return _model; }
        }

        /// <summary>
        /// The Delete command of a panel: it runs delete, then unselects the model shown. A null
        /// delete gives a command that cannot execute.
        /// </summary>
        protected StandardCommand CreateDeleteCommand(Action delete)
        {
            var command = new StandardCommand(
                () =>
                {
                    delete();
                    MessengerInstance.Send(new UnselectItemMessage(_model));
                },
                () => delete != null);
            command.Label = TextVM.FromTextKey(Language.TextKey.Delete_Btn);
            return command;
        }

        /// <summary>
        /// Shows the element's name, type and properties, and again each time it is updated (a
        /// weak subscription, which does not keep the panel alive).
        /// </summary>
        protected void ShowElement(CALVAVO.Model.Element.Base element)
        {
            CALVAVO.Model.Element.Base.UpdatedEventInfo.WeakSubscribe(element, this, (t, s, e) => t.ShowElementNow(element));
            ShowElementNow(element);
        }

        private void ShowElementNow(CALVAVO.Model.Element.Base element)
        {
            Name = element.FullName;
            Type = TextVM.FromElementType(element.Type);
            Properties = KVPInfo.FromProperties(element.Properties, KVPInfo.KVPLocation.QuickView).ToArray();
        }
    }
}
