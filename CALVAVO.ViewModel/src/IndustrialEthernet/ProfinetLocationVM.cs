/*
 * Presents one Profinet location cell by finding the project's virtual status output assigned to
 * this location and exposing it as button text, tooltip and an empty flag for binding. The
 * constructor subscribes to model-update messages, and each message re-runs Refresh, so the cell
 * follows project changes. The edit command reads StatusOutput only when it runs. On an empty cell
 * it requests the add dialog; on an occupied cell it requests editing of the assigned output.
 */
#region Using Directives

using GalaSoft.MvvmLight;
using log4net;

using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.Model.Property.Selections.ProfinetLocation;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Messages;
using CALVAVO.ViewModel.Text;

#endregion

namespace CALVAVO.ViewModel.IndustrialEthernet
{
    public class ProfinetLocationVM : ViewModelBase
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ProfinetLocationValue _location;
        private readonly ProfinetVM _parent;

        /// <summary>
        /// Static, so every empty cell shares one add-channel tooltip instance.
        /// </summary>
        private static TextVM _ClickToAddText = TextVM.Create(TextKey.STR_CHANNEL_ADD);
        private bool _IsEmpty;
        private TextVM _ButtonContent;
        private TextVM _ButtonToolTip;
        VirtualStatusOutput _StatusOutput;
        private EditModeCommand _EditCommand;

        public ProfinetLocationVM(ProfinetVM parent, ProfinetLocationValue location)
        {
            _parent = parent;
            _location = location;
            // Registered before the first Refresh so that later model updates repeat the same
            // lookup.
            MessengerInstance.Register<ModelUpdatedMessage>(this, project_Updated);
            // Refresh reads _parent.Project, so the parent must already hold its project when
            // cells are constructed.
            Refresh();
        }
        public Project Project { get { return _parent.Project; } }
        public ProfinetLocationValue Location { get { return _location; } }
        private void project_Updated(ModelUpdatedMessage message)
        {
            Refresh();
        }
        public int Bit { get { return _location.UserBit; } }
        public int Slot { get { return _location.UserSlot; } }
        public void Refresh()
        {
            // Takes the first status output whose ProfinetLocation value equals this location
            // under ==, or null when none is assigned.
            StatusOutput = Project.VirtualStatusOutputs.FirstOrDefault(vso => (vso.Properties.ProfinetLocation.Value == _location));

            if (StatusOutput == null)
            {
                // Empty cell: no label, only the add tooltip; IsEmpty is what ProfinetVM's export
                // checks to skip the cell.
                ButtonContent = null;
                ButtonToolTip = _ClickToAddText;
                IsEmpty = true;
            }
            else
            {
                // Occupied cell: label and tooltip are the same function string of the assigned
                // output.
                ButtonContent = IndustrialEthernetBaseVM.GetFunctionString(StatusOutput);
                ButtonToolTip = ButtonContent;
                IsEmpty = false;
            }
        }
        public bool IsEmpty
        {
            get
            {
                return _IsEmpty;
            }
            set
            {
                Set(() => IsEmpty, ref _IsEmpty, value);
            }
        }
        public TextVM ButtonContent
        {
            get
            {
                return _ButtonContent;
            }
            set
            {
                Set(() => ButtonContent, ref _ButtonContent, value);
            }
        }
        public TextVM ButtonToolTip
        {
            get
            {
                return _ButtonToolTip;
            }
            set
            {
                Set(() => ButtonToolTip, ref _ButtonToolTip, value);
            }
        }
        public VirtualStatusOutput StatusOutput
        {
            get
            {
                return _StatusOutput;
            }
            set
            {
                // Comparing first writes the debug line only on a real change, logging the
                // location's group/index with the old and new output.
                if (StatusOutput != value)
                {
                    _log.DebugFormat("pl:{0}/{1} vso:{2} => vso:{3}", _location.Group, _location.Index, _StatusOutput, value);
                    Set(() => StatusOutput, ref _StatusOutput, value);
                }
            }
        }
        public EditModeCommand EditCommand
        {
            get
            {
                // Built once on first read; the action decides between add and edit at execution
                // time, not at creation.
                if (_EditCommand == null)
                {
                    _EditCommand = new EditModeCommand(MessengerInstance, () =>
                    {
                        if (StatusOutput == null)
                        {
                            // The add dialog gets the project, null and this location, so a new
                            // output can be created for this cell.
                            MessengerInstance.Send(new ShowDialogMessage(new AddVSOVM(_parent.Project, null, _location)));
                        }
                        else
                        {
                            MessengerInstance.Send(new EditObjectMessage(StatusOutput));
                        }
                    });
                }

                return _EditCommand;
            }
        }
    }
}
