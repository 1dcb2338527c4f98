/*
 * Backs the dialog that edits one element's property owner. The constructor turns each property
 * into an editor view model and sorts the editors into a basic and an advanced list. It then
 * subscribes to every editor, so that a change in one editor can show, hide, enable or reset
 * related editors. Save stays disabled while any editor is invalid, and saving passes the owner to
 * the save callback before running project follow-ups such as adding or removing press control
 * function blocks. For SC10 projects with test pulses enabled, opening an existing circuit element
 * may reassign shared terminals of other inputs; Cancel puts them back, and Save puts back those
 * left without a common terminal.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CALVAVO.Common.Collections;
using CALVAVO.Common.WeakEvents;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.Model.FunctionBlock;
using CALVAVO.Model.Property;
using CALVAVO.Model.Property.Booleans;
using CALVAVO.Model.Property.Enumerations;
using CALVAVO.Model.Property.ProjectObjects;
using CALVAVO.Model.Property.TextStrings;
using CALVAVO.Model.SafetyInput;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Messages;
using CALVAVO.ViewModel.Text;
using Element = CALVAVO.Model.Element;
using Property = CALVAVO.Model.Property;
using Selections = CALVAVO.Model.Property.Selections;
using Terminals = CALVAVO.Model.Terminals;

namespace CALVAVO.ViewModel.Dialogs.EditProperties
{
    /// <summary>
    /// Dialog view model built on DialogBase, whose inherited members RootVM, MessengerInstance,
    /// ShowDialog and Close are used throughout. All editors are created once in the constructor,
    /// and the later logic only toggles their Visible, IsEnabled and value properties.
    /// </summary>
    public class EditPropertiesVM : DialogBase
    {
        private readonly Project _project;
        private readonly Property.Owner _propertyOwner;
        /// <summary>
        /// Called with the edited owner from OnSave, except when OnSave sends an SQS single-channel
        /// change message instead.
        /// </summary>
        private readonly Action<Property.Owner> _onSave;
        private readonly ElementType _elementType;
        /// <summary>
        /// Null when a new element is being created. IsNew, CanDelete, ElementCategory and the SC10
        /// terminal bookkeeping all branch on this field.
        /// </summary>
        private readonly Element.Base _existingElement;
        /// <summary>
        /// Editors for basic mode. After construction this list can also hold every advanced
        /// editor, when the constructor moves them all across.
        /// </summary>
        private BulkObservableCollection<EditPropertyVM> _basicHandlers;
        /// <summary>
        /// Editors for advanced mode: the fixed advanced editors, followed by one generic editor
        /// for each property that no other editor claimed.
        /// </summary>
        private BulkObservableCollection<EditPropertyVM> _advancedHandlers;
        /// <summary>
        /// Basic editors, advanced editors and the name editor together. Validation issues are
        /// gathered from this list, and _invalidHandlers filters it.
        /// </summary>
        private BulkObservableCollection<EditPropertyVM> _allHandlers;
        /// <summary>
        /// Live filtered copy of _allHandlers that holds only editors whose IsValid is false. Save
        /// and Split can only execute while it is empty.
        /// </summary>
        private IBulkObservableCollection<EditPropertyVM> _invalidHandlers;

        /// <summary>
        /// Reset to zero whenever the project's remembered previous-input lists are cleared.
        /// </summary>
        private int _isModifiedCount;
        /// <summary>
        /// Circuit type of the existing element when the dialog opened. OnSave compares it with the
        /// saved type to decide whether physical inputs must be rearranged.
        /// </summary>
        private CircuitType _orginalCircuitType;
        /// <summary>
        /// Snapshot of the existing element's terminals, taken by ExistingState. It stays null
        /// unless the SC10 test-pulse branch of the constructor ran.
        /// </summary>
        private List<Terminals.Terminal> _originalTerminals; 

        /// <summary>
        /// Raised at the start of Save and Cancel, before the dialog closes;
        /// ClosingEventArgs.IsSaving tells the two apart.
        /// </summary>
        public event EventHandler<ClosingEventArgs> RequestCloseStart;


        /// <summary>
        /// Constructor used when no element exists yet. isModifiedCount is stored only after the
        /// shared constructor has finished, so the code in that constructor always sees zero.
        /// </summary>
        public EditPropertiesVM(Project project, Property.Owner propertyOwner, Action<Property.Owner> onSave,
            ElementType elementType, int isModifiedCount = 0)
            : this(project, propertyOwner, onSave, elementType, null)
        {
            this._isModifiedCount = isModifiedCount;
        }

        /// <summary>
        /// Constructor for editing an existing element. The element type is taken from the element
        /// itself, so the shared constructor's type-mismatch check cannot fail here.
        /// </summary>
        public EditPropertiesVM(Project project, Property.Owner propertyOwner, Action<Property.Owner> onSave,
            Element.Base existingElement)
            : this(project, propertyOwner, onSave, existingElement.Type, existingElement)
        {
        }

        /// <summary>
        /// Shared constructor. The order of its steps matters: editors are built first, then sorted
        /// into basic and advanced, subscribed to, validated and given preferences. The SC10
        /// terminal state is captured last, because it needs the editors and the element to be in
        /// place.
        /// </summary>
        private EditPropertiesVM(Project project, Property.Owner propertyOwner, Action<Property.Owner> onSave,
            ElementType elementType, Element.Base existingElement)
        {
            if (project == null) throw new ArgumentNullException(nameof(project));
            if (propertyOwner == null) throw new ArgumentNullException(nameof(propertyOwner));
            // An existing element must have the same type as the one the dialog was asked to edit;
            // otherwise an ArgumentException is thrown.
            if (existingElement != null && existingElement.Type != elementType)
            {
                throw new ArgumentException("existing element does not match element type", nameof(existingElement));
            }

            this._project = project;
            this._propertyOwner = propertyOwner;
            this._onSave = onSave;
            this._elementType = elementType;
            this._existingElement = existingElement;
            
            //For migrated projects
            if (project.MasterId == 2 && RootVM.IsSC10)
            {
                // RootVM.IsSC10 is a flag shared through RootVM, so setting it here changes how
                // every editor built below is chosen, and also how other screens read it. A
                // MasterId of 2 forces the flag off, and the SC10 master id forces it on.
                RootVM.IsSC10 = false;
            }
            if (project.MasterId == Communication.ReadModelInformationService.SC10_MASTER_ID && !RootVM.IsSC10)
            {
                RootVM.IsSC10 = true;
            }
            this._basicHandlers = new BulkObservableCollection<EditPropertyVM>(CreateBasicPropertyVMs());
            this._advancedHandlers = new BulkObservableCollection<EditPropertyVM>(CreateAdvancedPropertyVMs());

            // Collects every property that the basic and advanced editors report through
            // PropertiesHandled, plus the owner's Name, which NameEditor edits. Whatever the owner
            // holds beyond that set is left for generic editors.
            Property.Base[] allHandled = this._basicHandlers.Concat(this._advancedHandlers)
                .SelectMany(h => h.PropertiesHandled())
                .Concat(new[] { this._propertyOwner.Name })
                .ToArray();
            IEnumerable<Property.Base> rest =
                this._propertyOwner.Where(p => !allHandled.Contains(p));

            // Each leftover property yields zero or one editor, and all of them go into the
            // advanced list. For example, a Note becomes a multi-line text editor, while a Node
            // property yields nothing.
            this._advancedHandlers.AddRange(
                rest.SelectMany(p => CreatePropertyViewModels(p)));

            //to stop disabling serial input display
            if (this.ElementType == ElementType.SafetyInput_SC10)
            {
                // At this point a HasAnalogInput editor can only have come from the leftover
                // properties, which all went to the advanced list, so only that list is searched.
                // Only the first such editor is disabled.
                var inputA1 = _advancedHandlers
                    .FirstOrDefault(p => p is EditPropertyBooleanVM && 
                    ((EditPropertyBooleanVM)p).Property is HasAnalogInput) as EditPropertyBooleanVM;
                if(inputA1 != null)
                {
                    inputA1.IsEnabled = false;
                }
            }

            // The visibility editor for the AVM input node is moved from the basic list to the
            // front of the advanced list.
            var avmVisibility = _basicHandlers.OfType<EditPropertyNodeVisibilityVM>()
                .FirstOrDefault(p => p.ManagedNode.Type == PropertyType.InputNodeAVM);
            if (avmVisibility != null) {
                _basicHandlers.Remove(avmVisibility);
                _advancedHandlers.Insert(0, avmVisibility);
            }

            // When nothing is basic but something is advanced, or the element is a relay or an
            // advanced output, every advanced editor moves to the end of the basic list. The
            // advanced list is then empty, so AdvancedCommand can never execute.
            if ((this._basicHandlers.Count == 0 && this._advancedHandlers.Count > 0)|| (ElementCategory == CategoryType.Relay || ElementCategory == CategoryType.OutputAdvanced))
            {
                _basicHandlers.AddRange(_advancedHandlers);
                _advancedHandlers.Clear();
            }
            // NameEditor is null when the owner has neither a Module nor a Name. OfType drops null
            // entries, so in that case no name editor is added.
            this._allHandlers =
                CALVAVO.Common.Collections.Extensions.CreateBulkObservable<EditPropertyVM>(_basicHandlers.Concat(_advancedHandlers).Concat(new EditPropertyVM[] { NameEditor })
                    .OfType<EditPropertyVM>());
            // Every change notification from every editor, name editor included, is routed to
            // handler_PropertyChanged. The subscription goes through the weak-event helper, with
            // this dialog as the target.
            foreach (EditPropertyVM h in _allHandlers)
            {
                h.PropertyChangedWeakSubscribe(this, (t, s, e) => t.handler_PropertyChanged(s, e));
            }
            // The problems the editors found on opening are shown from the start.
            ValidationIssues = _allHandlers.SelectMany(h => h.ValidationIssues).ToList();

            // Whenever the set of invalid editors changes, the Save button is asked to re-query
            // its CanExecute.
            this._invalidHandlers = CALVAVO.Common.Collections.Extensions.CreateFilteredCopy(_allHandlers, vm => !vm.IsValid);
            _invalidHandlers.CollectionChangedBulk += invalidHandlers_CollectionChangedBulk;

            // For a new element only, the stored circuit preference for this element type is
            // applied to the first circuit editor. Reading BasicProperties here builds its
            // visible-only list, so a hidden circuit editor is skipped.
            if(existingElement == null)
            {
                EditPropertyCircuitVM prop = this.BasicProperties.Items.OfType<EditPropertyCircuitVM>().FirstOrDefault();

                if (prop != null)
                {
                    // A null result means no preference is stored. A stored preference is applied
                    // only when it is one of the editor's possible values and that value is
                    // currently selectable.
                    CircuitType? preference = CircuitPreferences.GetPreference(MessengerInstance, this.ElementType);
                    if (preference != null && prop.PossibleValues.Contains(preference.Value) &&
                        prop.ValueIsSelectable(preference.Value))
                    {
                        prop.SelectedValue = preference.Value;
                    }
                }
            }

            // AVM dialogs listen to the AVM input node so that an alert is shown whenever the node
            // is made visible.
            if (ElementType == ElementType.AVM || _elementType == ElementType.AVM_SC10)
            {
                if (propertyOwner.InputNodeAVM != null)
                {
                    propertyOwner.InputNodeAVM.PropertyChangedWeakSubscribe(this, (t, s, e) => t.InputNodeAVM_PropertyChanged(s, e));
                }
            }

            // Runs after every editor exists, because it looks editors up in BasicProperties and
            // _basicHandlers.
            InitializeControls();

            // For SC10 projects where the first module does not disable test pulses, an existing
            // element with a circuit has its original circuit type and terminals recorded before
            // PreMerge may rewrite other inputs. The project must have at least one module.
            if(RootVM.IsSC10 && !_project.Modules[0].Properties.DisableTestPulse.Value && ExistingElement != null && ExistingElement.Properties.Circuit != null)
            {
                ExistingState();
                PreMerge();
            }

            // Any name change message leads to AVM input names being updated in the press control
            // closed-loop outputs; see OnAVMInputNameChanged.
            MessengerInstance.Register<NameChangeMessage>(this, OnAVMInputNameChanged);
            DisablePressSingleSignalInitiationAndManualUpStroke();
        }

        /// <summary>
        /// Acts only when the edited owner's parent is an AdjustableValveMonitor or a Block. Each
        /// PressControl function block that has closed-loop outputs then replaces the old AVM input
        /// name with the new one given in the message.
        /// </summary>
        void OnAVMInputNameChanged(NameChangeMessage message)
        {
            Property.Owner prop = null;
            Element.Base elemnt = _propertyOwner.Parent;
            if ((elemnt is AdjustableValveMonitor) || (elemnt is Block))
            {
                var ListOfPressControlBlocks = _project.FunctionBlocks.Where(f => f is PressControl).ToList();
                foreach (var element in ListOfPressControlBlocks) 
                {
                    prop = element.Properties;
                    if (prop.ClosedLoopOutputs != null)
                    {
                        prop.ClosedLoopOutputs.ChangeAVMInputName(message.OldName, message.NewName);
                    }
               }         

            }
        }
        /// <summary>
        /// Press control dialogs only. When the press-control-inputs node is visible, the
        /// single-signal-initiation editor is disabled if the inputs block's SQS node is visible,
        /// and enabled if it is not. The manual upstroke editor is then disabled when single-signal
        /// initiation is set; this method never re-enables it.
        /// </summary>
        void DisablePressSingleSignalInitiationAndManualUpStroke()
        {
            if (ElementType == ElementType.PressControl)
            {
                var pressControl = _propertyOwner.Parent as PressControl;

                if (_propertyOwner.InputNodePressControlInputs.Visibility == NodeVisibility.Visible)
                {
                    Block pressControlInputs = pressControl.PressInputsFunctionBlock;
                    var activationMode = _basicHandlers
                        .OfType<EditPropertyBooleanVM>()
                        .FirstOrDefault(p => p.Property.Type == PropertyType.IsSingleSignalInitiation);
                    if (activationMode != null)
                    {
                        if (pressControlInputs.Properties.InputNodePressControlSQS.Visibility == NodeVisibility.Visible)
                        {
                            activationMode.IsEnabled = false;
                        }
                        else
                        {
                            activationMode.IsEnabled = true;
                        }
                    }
                }
                // The cast requires IsSingleSignalInitiation to exist and hold a boolean value for
                // every press control owner.
                bool visibilty = (bool)_propertyOwner.IsSingleSignalInitiation.Value;
                var manualUpStroke = _basicHandlers
                       .OfType<EditPropertyBooleanVM>()
                       .FirstOrDefault(p => p.Property.Type == PropertyType.ManualUpstrokeSetting);
                if (manualUpStroke != null)
                {
                    if (visibilty)
                    {
                        manualUpStroke.IsEnabled = false;
                    }

                }
            }

        }
        private void InitializeControls()
        {
            UpdateModulePropertyCheckBoxes();
        }

        /// <summary>
        /// Sets the visibility of every source-inversion editor in the basic list and, when asked,
        /// clears its inversion. When selectedValue is non-zero, the number of editors beyond
        /// selectedValue is treated as unconnected slots, and that many editors without a
        /// connection are switched the other way and un-inverted.
        /// </summary>
        private void UpdateNodeSourceInversion(bool visible, int selectedValue, bool resetInverted)
        {
            IEnumerable<EditPropertyVM> inputInversionVMs = _basicHandlers.Where(v => v is EditPropertyNodeSourceInversionVM);
            foreach (EditPropertyNodeSourceInversionVM vm in inputInversionVMs)
            {
                vm.Visible = visible;

                if (resetInverted)
                {
                    vm.IsInverted = false;
                }
            }

            if (selectedValue != 0)
            {
                // Example: with 4 source-inversion editors and selectedValue 2, notConnected is 2.
                // The first two editors with IsConnected false are switched, and the loop then
                // returns once the count reaches 0. The count covers editors of every invertible
                // input node, because they share one list.
                int notConnected = inputInversionVMs.Count() - selectedValue;
                foreach (EditPropertyNodeSourceInversionVM vm in inputInversionVMs)
                {
                    if (notConnected <= 0)
                    {
                        return;
                    }

                    if (!vm.IsConnected)
                    {
                        // Every shown caller passes a non-zero selectedValue only together with
                        // visible true, so in practice this hides the surplus unconnected editors.
                        vm.Visible = !visible;
                        vm.IsInverted = false;
                        --notConnected;
                    }
                }
            }
        }

        /// <summary>
        /// Output-node inversion editors and every group label in the basic list get the same
        /// visibility. This includes the mandatory-signals header and the inversion and muting
        /// headers. The input-source inversion editors then follow through
        /// UpdateNodeSourceInversion.
        /// </summary>
        private void UpdateInversion(bool visible, int selectedValue, bool resetInverted)
        {
            IEnumerable<EditPropertyVM> outputInversionVMs = _basicHandlers.Where(v => v is EditPropertyOutputNodeInversionVM);
            foreach (EditPropertyOutputNodeInversionVM vm in outputInversionVMs)
            {
                vm.Visible = visible;

                if (resetInverted)
                {
                    vm.IsInverted = false;
                }
            }

            IEnumerable<EditPropertyVM> labelVMs = _basicHandlers.Where(v => v is EditPropertyGroupLabelVM);
            foreach (EditPropertyGroupLabelVM vm in labelVMs)
            {
                vm.Visible = visible;
            }

            UpdateNodeSourceInversion(visible, selectedValue, resetInverted);
        }

        /// <summary>
        /// A single dispatcher for every editor's change notifications; the first matching branch
        /// wins. A ValidationIssues notification always rebuilds the dialog-wide issue list and
        /// never reaches the other branches. Several branches ignore PropertyName, so any other
        /// property change of that editor triggers them.
        /// </summary>
        private void handler_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ValidationIssues")
            {
                ValidationIssues = _allHandlers.SelectMany(h => h.ValidationIssues).ToList();
            }
            else if (sender is EditPropertyEnumVM<InputClassType>)
            {
                string newName;
                // The InputClass editor decides the name prefix and the inversion editors.
                // Discrepant hides all inversion editors and labels and clears every inversion.
                // Any other class shows them again, with the surplus source editors hidden
                // according to the first source-count editor.
                if (((EditPropertyEnumVM<InputClassType>)sender).Selected == InputClassType.Discrepant)
                {
                    newName = _project.ChangeBlockNameLogicType(_propertyOwner.Name.DefaultPrefix, true);
                    UpdateInversion(false, 0, true);
                }
                else
                {
                    newName = _project.ChangeBlockNameLogicType(_propertyOwner.Name.DefaultPrefix, false);
                    List<EditPropertyVM> sourceCountVMs = _basicHandlers.Where(v => v is EditPropertyNodeSourceCountVM).ToList();
                    if (sourceCountVMs.Count > 0)
                    {
                        EditPropertyVM eprop = sourceCountVMs.First();
                        UpdateInversion(true,((EditPropertyNodeSourceCountVM)eprop).Selected, true);
                    }
                }

                // The newly computed name is written only when the name editor is an
                // EditPropertyNameVM; otherwise it is discarded.
                if (NameEditor is EditPropertyNameVM)
                {
                    ((EditPropertyNameVM)NameEditor).Value = newName;
                }
            }
            else if (sender is EditPropertyNodeSourceCountVM && e.PropertyName == "Selected")
            {
                // Reacts to a change of a node's selected source count; the response depends on
                // the element type.
                EditPropertyNodeSourceCountVM sourceCountVM = (EditPropertyNodeSourceCountVM)sender;
                int selected = sourceCountVM.Selected;

                if (ElementType == ElementType.AVM || ElementType == ElementType.AVM_SC10)
                {
		            // For AVM dialogs, every time editor in the advanced list is shown first, and
		            // then as many editors as the count leaves unused are hidden, choosing those
		            // whose source is disabled. Example: 3 editors and a selected count of 1 give
		            // notEnabled 2, so the first two disabled-source editors are hidden.
		            IEnumerable<EditPropertyVM> editors = _advancedHandlers.Where(v => v is EditPropertyTimeVM);
                    foreach (var eh in editors)
                    {
                        ((EditPropertyTimeVM)eh).Visible = true;
                    }

                    int notEnabled = editors.Count() - selected;
                    // The cast in this loop requires every EditPropertyTimeVM in the advanced list
                    // of an AVM dialog to be an AVM monitoring-limit editor.
                    foreach (EditPropertyTimeAVMMonitoringLimitVM editor in editors)
                    {
                        if (notEnabled <= 0)
                        {
                            return;
                        }

                        if (!editor.IsSourceEnabled)
                        {
                            editor.Visible = false;
                            --notEnabled;
                        }
                    }
                }
                else if (this.ElementType == ElementType.MutingSettings)
                {
                    // For muting settings, each muting editor is visible only while its source is
                    // enabled, and a muted source that became disabled is un-muted.
                    IEnumerable<EditPropertyVM> mutedEditors = _basicHandlers.Where(v => v is EditPropertyNodeSourceMutingVM);
                    foreach (EditPropertyNodeSourceMutingVM mutedEditor in mutedEditors)
                    {
                        mutedEditor.Visible = mutedEditor.IsEnabled;

                        if (mutedEditor.IsMuted && !mutedEditor.IsEnabled)
                        {
                            mutedEditor.IsMuted = false;
                        }
                    }

                    // reset muted signal if only 1 source or add mutex for 2 outputall others
                    List<EditPropertyVM> visibleMutedEditors = mutedEditors.Where(v => v.Visible).ToList();
                    // MM and MMS nodes with exactly one visible source have that source muted. An
                    // MMS node with several visible sources and exactly one muted editor has the
                    // first visible editor un-muted. For example, with visible A and B and only A
                    // muted, neither ends up muted; with only B muted, B stays muted.
                    TextVM label = sourceCountVM.Label;
                    if (label == TextVM.FromTextKey(TextKey.NodeLabel_MM) || label == TextVM.FromTextKey(TextKey.NodeLabel_MMS))
                    {
                        if (visibleMutedEditors.Count == 1)
                        {
                            (visibleMutedEditors[0] as EditPropertyNodeSourceMutingVM).IsMuted = true;
                        }
                    }

                    if (label == TextVM.FromTextKey(TextKey.NodeLabel_MMS) && visibleMutedEditors.Count > 1)
                    {
                        int muteNumber = 0;
                        foreach (EditPropertyVM mutedEditor in mutedEditors)
                        {
                            if (((EditPropertyNodeSourceMutingVM)mutedEditor).IsMuted)
                            {
                                muteNumber = muteNumber + 1;
                            }
                        }
                        if (muteNumber == 1)
                        {
                            (visibleMutedEditors[0] as EditPropertyNodeSourceMutingVM).IsMuted = false;
                        }
        
                    }
                    // Leaves before the inversion branch below, so muting settings never update
                    // the inversion editors.
                    return;

                }
                else if (_propertyOwner.InputClass == null ||
                         _propertyOwner.InputClass.Value == InputClassType.Equivalent)
                {
                    // Inversion editors follow the source count only when the owner has no input
                    // class or the class is Equivalent; Discrepant keeps them hidden.
                    UpdateNodeSourceInversion(true, selected, false);
                }
            }
            else if (sender is EditPropertyBooleanVM && ((EditPropertyBooleanVM)sender).Property is HasAnalogInput)
            {
                // Toggling HasAnalogInput locks or releases the display, expansion and Ethernet
                // check boxes.
                UpdateModulePropertyCheckBoxes(((EditPropertyBooleanVM)sender).Value);
            }
            else if (sender is EditPropertyBooleanVM && IsInterestedBooleanVM((EditPropertyBooleanVM)sender))
            {
                // In SafetyInput_SC10 and ProjectSettings dialogs, the IsSingleChannel_SC10 value
                // drives the same check boxes through the ISD rules.
                UpdateModulePropertyIsdCheckBoxes(((EditPropertyBooleanVM)sender).Value);
            }
            else if (sender is EditPropertyNodeVisibilityVM && ((EditPropertyNodeVisibilityVM)sender).ManagedNode is InputNodePressControlMode)
            {
                // The press control mode node's visibility is copied onto the model's InchPeriod
                // and InchDutyCycle properties, rather than onto their editors.
                Property.Node inputNodeMode = ((EditPropertyNodeVisibilityVM)sender).ManagedNode;
                bool visibilty = (inputNodeMode.Visibility == NodeVisibility.Visible);
                inputNodeMode.Owner.InchPeriod.Visible = visibilty;
                inputNodeMode.Owner.InchDutyCycle.Visible = visibilty;
            }
            else if (sender is EditPropertyNodeVisibilityVM && ((EditPropertyNodeVisibilityVM)sender).ManagedNode is InputNodePressControlMuteSensor)
            {
                // Hiding the mute sensor node removes the owner's SQS connection when it is single
                // channel.
                if (!(((EditPropertyNodeVisibilityVM)sender).ManagedNode.Visibility == NodeVisibility.Visible))
                {
                    _project.DeleteSQSConnectionIfSingleChannel(_propertyOwner);
                }
            }
            else if(sender is EditPropertyBooleanVM && ((EditPropertyBooleanVM)sender).Property is IsSingleSignalInitiation)
            {
                // Turning single-signal initiation on clears and locks the manual upstroke
                // setting. Turning it off unlocks that setting and deletes the owner's GO
                // initiation connection. Nothing happens when there is no manual upstroke editor.
                Property.Boolean isSingleSignal = ((EditPropertyBooleanVM)sender).Property;
                bool visibilty = (bool)isSingleSignal.Value;
                var manualUpStroke = _basicHandlers
                       .OfType<EditPropertyBooleanVM>()
                       .FirstOrDefault(p => p.Property.Type == PropertyType.ManualUpstrokeSetting);
                if (manualUpStroke != null)
                {
                    if (visibilty)
                    {
                        isSingleSignal.Owner.ManualUpstrokeSetting.Value = false;
                        manualUpStroke.IsEnabled = false;
                    }

                    else
                    {
                        manualUpStroke.IsEnabled = true;
                        _project.DeleteGOInitiationConnection(_propertyOwner);
                    }
                }
            }
            
            else if (sender is EditPropertyNodeVisibilityVM && ((EditPropertyNodeVisibilityVM)sender).ManagedNode is InputNodePressControlSQS)
            {
                // The dual-pressure editor is shown only while the SQS node is visible; hiding the
                // node also clears the dual-pressure value.
                var inputNodeSQS = (InputNodePressControlSQS)((EditPropertyNodeVisibilityVM)sender).ManagedNode;

                var pressDualPressure = _basicHandlers
                       .OfType<EditPropertyPressDualPressure>()
                       .FirstOrDefault(p => p.Property.Type == PropertyType.IsPressDualPressure);
                if(pressDualPressure != null)
                {
                    if (inputNodeSQS.Visibility == NodeVisibility.Visible)
                    {
                        pressDualPressure.Visible = true;
                    }
                    else
                    {
                        pressDualPressure.Visible = false;
                        pressDualPressure.Value = false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every save of a press control, whether or not the mode node changed. When the
        /// node is visible, a mode function block is added. If adding fails, the node is hidden
        /// again through the root model and an alert is shown. If adding succeeds, the mode block
        /// is opened for editing. When the node is hidden, the mode block is deleted.
        /// </summary>
        private void HandleInputNodePressControlModePropertyChange()
        {
            if (_propertyOwner.InputNodePressControlMode.Visibility == NodeVisibility.Visible)
            {
                if (!_project.AddModeFunctionBlock(_propertyOwner.Parent))
                {
                    // The rollback works on a copy of the parent's properties and applies it
                    // through the root model, so the change travels the same path as a normal
                    // property update.
                    var ownerCopy = _propertyOwner.Parent.Properties.CreateCopy();
                    RootVM rootVm = RootVM.Find(MessengerInstance);
                    ownerCopy.InputNodePressControlMode.Visibility = NodeVisibility.Hidden;
                    rootVm.Model.UpdateElementProperties(_propertyOwner.Parent, ownerCopy);

                   
                    AlertVM vmAlert = new AlertVM(new KeyTextVM(TextKey.AddModeFBICon));
                    ShowDialog(vmAlert);
                }
                else
                {
                    var modeFunctionBlock = _project.FindModeFunctionBlock(_propertyOwner.Name);

                    if (modeFunctionBlock != null)
                    {
                        MessengerInstance.Send(new EditObjectMessage(modeFunctionBlock, null));
                    }
                }

            }
            else
            {
                _project.DeleteModeFunctionBlock(_propertyOwner.Parent);
            }
        }

        /// <summary>
        /// Mirrors the mode handling for the press-control-inputs function block. After a
        /// successful add, the parent's single-signal-initiation flag is copied to the SQS-capable
        /// inputs block. After a removal, the high and low output connections are also deleted, and
        /// listeners are told that SQS is no longer selected.
        /// </summary>
        private void HandleInputNodePressControlInputsPropertyChange()
        {
            //Handle enabling of pressControl inputs
            Element.Base parentElement = _propertyOwner.Parent;
            if (_propertyOwner.InputNodePressControlInputs.Visibility == NodeVisibility.Visible)
            {
                if (!_project.AddPressControlInputsFunctionBlock(parentElement))
                {
                    var ownerCopy = parentElement.Properties.CreateCopy();
                    RootVM rootVm = RootVM.Find(MessengerInstance);
                    ownerCopy.InputNodePressControlInputs.Visibility = NodeVisibility.Hidden;
                    rootVm.Model.UpdateElementProperties(parentElement, ownerCopy);
                    
                    AlertVM vmAlert = new AlertVM(new KeyTextVM(TextKey.AddModeFBICon_InputsFB));
                    ShowDialog(vmAlert);
                }
                else
                {
                    var pressControlInputsFunctionBlock = _project.FindPressControlInputsFunctionBlock(_propertyOwner.Name);
                    // The block found by name is used when it supports SQS. Otherwise the press
                    // control's own inputs block is used, which requires the parent to be a
                    // PressControl.
                    if (pressControlInputsFunctionBlock is PressControlInputsWithSQS)
                    {
                        ((PressControlInputsWithSQS)pressControlInputsFunctionBlock).ParentFunctionSingleSignalInitiation = (bool)parentElement.Properties.IsSingleSignalInitiation.Value;
                    }
                    else
                    {
                        var pressControl = parentElement as PressControl;
                        if (pressControl.PressInputsFunctionBlock is PressControlInputsWithSQS)
                        {
                            ((PressControlInputsWithSQS)pressControl.PressInputsFunctionBlock).ParentFunctionSingleSignalInitiation = (bool)parentElement.Properties.IsSingleSignalInitiation.Value;
                        }
                    }

                    if (pressControlInputsFunctionBlock != null)
                    {
                        MessengerInstance.Send(new EditObjectMessage(pressControlInputsFunctionBlock, null));
                    }
                }

            }
            else
            {
                _project.DeletePressControlInputsFunctionBlock(parentElement);
                
                if (parentElement != null)
                {
                    _project.DeleteOutNodeHighLowConnections(parentElement.Properties);
                    MessengerInstance.Send(new PressControlSQSSelectionChanged(false, _propertyOwner.Name.Value));
                }
            }
        }

        /// <summary>
        /// Runs after saving a PressControlInputsWithSQS block. Its dual-pressure flag shows or
        /// hides the parent press control's high and low outputs and adds or removes the SQS nodes
        /// in its closed-loop outputs. Turning the flag off also deletes the high and low
        /// connections, and the new state is broadcast under the parent's name.
        /// </summary>
        private void HandleSQSPropertyChange()
        {
            //PressControlInputsWithSQS is modified
            var pressControlInputsWithSQS = _propertyOwner.Parent as PressControlInputsWithSQS;
            if (pressControlInputsWithSQS != null)
            {
                var parentFB = pressControlInputsWithSQS.ParentFunctionBlock;
                // Update visibility of pressControlFb inputs
                var isPressDualPressure = (bool)pressControlInputsWithSQS.Properties.IsPressDualPressure.Value;
                var visibility = isPressDualPressure
                    ? NodeVisibility.Visible
                    : NodeVisibility.Hidden;

                if (parentFB != null)
                {
                    var parentFbOwner = parentFB.Properties;
                    parentFbOwner.OutputNodeHigh.Visibility = visibility;
                    parentFbOwner.OutputNodeLow.Visibility = visibility;

                    var closedLoopOutputCollection = parentFbOwner.ClosedLoopOutputs;
                    if (isPressDualPressure)
                    {
                        closedLoopOutputCollection.AddSQSNodes();
                    }
                    else
                    {
                        closedLoopOutputCollection.RemoveSQSNodes();
                        _project.DeleteOutNodeHighLowConnections(parentFB.Properties);
                    }

                    MessengerInstance.Send(new PressControlSQSSelectionChanged(isPressDualPressure, parentFB.Properties.Name.Value));
                }
            }
        }

        
        /// <summary>
        /// Shows the AVM input alert only when the AVM input node's Visibility changes and is now
        /// Visible; hiding the node shows nothing.
        /// </summary>
        private void InputNodeAVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Visibility" && _propertyOwner.InputNodeAVM != null && _propertyOwner.InputNodeAVM.Visibility == NodeVisibility.Visible)
            {

                AlertVM vmAlert = new AlertVM(new KeyTextVM(TextKey.AddAVMInputMessage));
                ShowDialog(vmAlert);
            }
        }


        private void invalidHandlers_CollectionChangedBulk(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.SaveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Initial check-box state for SafetyInput_SC10 and ProjectSettings dialogs. The analog
        /// rules run first and the ISD rules second, so the ISD enablement overrides the analog
        /// one. In SC10 projects the display, expansion and Ethernet editors are then hidden, but
        /// only if all three were found.
        /// </summary>
        private void UpdateModulePropertyCheckBoxes()
        {
            if (this.ElementType == ElementType.SafetyInput_SC10 ||
                this.ElementType == ElementType.ProjectSettings)
            {
                ViewModelBase inputA1 = BasicProperties.Items.FirstOrDefault(p =>
                p is EditPropertyBooleanVM && ((EditPropertyBooleanVM)p).Property is HasAnalogInput);
                if(inputA1 != null)
                {
                    UpdateModulePropertyCheckBoxes(((EditPropertyBooleanVM)inputA1).Value);
                }

                inputA1 = BasicProperties.Items.FirstOrDefault(p =>
                p is EditPropertyBooleanVM && ((EditPropertyBooleanVM)p).Property is HasIsd);
                if (inputA1 != null)
                {
                    UpdateModulePropertyIsdCheckBoxes(((EditPropertyBooleanVM)inputA1).Value);
                }

                EditPropertyBooleanVM expansionSupport = BasicProperties.Items.OfType<EditPropertyBooleanVM>()
                   .FirstOrDefault(p => p.Property is IsExpandable);
                EditPropertyBooleanVM ethernetSupport = BasicProperties.Items.OfType<EditPropertyBooleanVM>()
                   .FirstOrDefault(p => p.Property is HasEthernet);

                if (RootVM.IsSC10)
                {
                    EditPropertyBooleanVM displaySupport = BasicProperties.Items.OfType<EditPropertyBooleanVM>()
                    .FirstOrDefault(p => p.Property is HasDisplay);

                    if (displaySupport != null && ethernetSupport != null &&  expansionSupport!= null)
                    {
                        displaySupport.Visible = false;
                        ethernetSupport.Visible = false;
                        ethernetSupport.IsEnabled = false;
                        expansionSupport.Visible = false;
                      
                    } 
                }
                else
                {
                    // For other projects, the project counts as full at MAXIMUM_MODULES modules
                    // when both expansion and Ethernet are ticked, and otherwise at one module
                    // fewer. The Ethernet editor must exist whenever the expansion editor does.
                    if (expansionSupport != null && expansionSupport.Value && ethernetSupport.Value)
                    {
                        _project.IsFull = _project.Modules.Count == Constants.MAXIMUM_MODULES;
                    }
                    else
                    {
                        _project.IsFull = _project.Modules.Count == Constants.MAXIMUM_MODULES - 1;
                    }
                }
            }
        }

        /// <summary>
        /// hasAnalogInput true unticks and locks display and expansion, and ticks and locks
        /// Ethernet. False ticks and unlocks display and expansion and unlocks Ethernet without
        /// changing its value. All three editors must exist.
        /// </summary>
        private void UpdateModulePropertyCheckBoxes(bool hasAnalogInput)
        {
            if (this.ElementType != ElementType.SafetyInput_SC10 && this.ElementType != ElementType.ProjectSettings)
            {
                return;
            }

            // Looked up among all the editors: an SC10 hides these three, and BasicProperties
            // lists only the visible ones.
            EditPropertyBooleanVM displaySupport = _basicHandlers.OfType<EditPropertyBooleanVM>()
                .FirstOrDefault(p => p.Property is HasDisplay);
            EditPropertyBooleanVM expansionSupport = _basicHandlers.OfType<EditPropertyBooleanVM>()
               .FirstOrDefault(p => p.Property is IsExpandable);
            EditPropertyBooleanVM ethernetSupport = _basicHandlers.OfType<EditPropertyBooleanVM>()
                .FirstOrDefault(p => p.Property is HasEthernet);

            if (hasAnalogInput)
            {
                displaySupport.Value = false;
                displaySupport.IsEnabled = false;
                expansionSupport.Value = false;
                expansionSupport.IsEnabled = false;
                ethernetSupport.Value = true;
                ethernetSupport.IsEnabled = false;
            }
            else
            {
                displaySupport.Value = true;
                displaySupport.IsEnabled = true;
                expansionSupport.Value = true;
                expansionSupport.IsEnabled = true;
                ethernetSupport.IsEnabled = true;
            }
        }

        /// <summary>
        /// The ISD editor is locked while the project already has an ISD input. Value true ticks
        /// and locks display, expansion and Ethernet. Value false unlocks display, unlocks
        /// expansion only when the project has exactly one module, and unlocks Ethernet unless
        /// EtherCAT is added; their values stay as they are.
        /// </summary>
        private void UpdateModulePropertyIsdCheckBoxes(bool value)
        {
            EditPropertyBooleanVM displaySupport = BasicProperties.Items.OfType<EditPropertyBooleanVM>()
                .FirstOrDefault(p => p.Property is HasDisplay);
            EditPropertyBooleanVM expansionSupport = BasicProperties.Items.OfType<EditPropertyBooleanVM>()
               .FirstOrDefault(p => p.Property is IsExpandable);
            EditPropertyBooleanVM ethernetSupport = BasicProperties.Items.OfType<EditPropertyBooleanVM>()
                .FirstOrDefault(p => p.Property is HasEthernet);

            EditPropertyBooleanVM isdSupport = BasicProperties.Items.OfType<EditPropertyBooleanVM>()
                .FirstOrDefault(p => p.Property is HasIsd);
            isdSupport.IsEnabled = !_project.HasISDInput();

            if (value)
            {
                displaySupport.Value = expansionSupport.Value = ethernetSupport.Value = value;
                displaySupport.IsEnabled = expansionSupport.IsEnabled = ethernetSupport.IsEnabled = false;
            }
            else
            {
                displaySupport.IsEnabled = true;
                expansionSupport.IsEnabled = _project.Modules.Count == 1;
                ethernetSupport.IsEnabled = !_project.IsEthercatAdded;
            }
        }

        private void UpdateAddModule(bool value)
        {
            EditPropertyBooleanVM expansionSupport = BasicProperties.Items.OfType<EditPropertyBooleanVM>()
                .FirstOrDefault(p => p.Property is IsExpandable);
            if (expansionSupport.Value && value)
            {
                _project.IsFull = _project.Modules.Count == Constants.MAXIMUM_MODULES;
            }
            else
            {
                _project.IsFull = _project.Modules.Count == Constants.MAXIMUM_MODULES - 1;
            }
        }

        /// <summary>
        /// True only for the IsSingleChannel_SC10 property, and only in SafetyInput_SC10 and
        /// ProjectSettings dialogs.
        /// </summary>
        private bool IsInterestedBooleanVM(EditPropertyBooleanVM vm)
        {
            return vm.Property.Type == PropertyType.IsSingleChannel_SC10 && 
                (this.ElementType == ElementType.SafetyInput_SC10 || 
                this.ElementType == ElementType.ProjectSettings);
        }

        private bool IsAlsoInterestedBooleanVM(EditPropertyBooleanVM vm)
        {
            if (vm.Property.Type == PropertyType.DisplaySupport)
            {
                if (this.ElementType == ElementType.SafetyInput_SC10 || this.ElementType == ElementType.ProjectSettings)
                {
                    return !RootVM.IsSC10;
                }
            }

            return false;
        }

        /// <summary>
        /// Iterator whose yield order becomes the order of the basic editors on screen. It runs
        /// while the constructor fills _basicHandlers, so event handlers attached inside it are
        /// attached at that time.
        /// </summary>
        private IEnumerable<EditPropertyVM> CreateBasicPropertyVMs()
        {
            if (this._propertyOwner.Circuit != null)
            {
                // Safety inputs and safety outputs hide the circuit selector, and muting functions
                // hide the terminals.
                EditPropertyCircuitVM editor = new EditPropertyCircuitVM(this, this._propertyOwner.Circuit, this._propertyOwner.Module);

                if (this.ElementType == ElementType.SafetyInput || this.ElementType == ElementType.SafetyOutput)
                    editor.DisplayCircuitSelector = false;
                else if (this.ElementType == ElementType.MutingFunction)
                {
                    editor.DisplayTerminals = false; 
                }

                yield return editor;
            }

            if (this._propertyOwner.EnableStartupTest != null)
            {
                yield return new EditPropertyBooleanVM(this, this._propertyOwner.EnableStartupTest,
                    new KeyTextVM(TextKey.EnableStartupTest));
            }

            if (this._propertyOwner.SafetyOutputSelector != null)
                yield return new EditPropertyOutputVM(this, this._propertyOwner.SafetyOutputSelector);

            if (this._propertyOwner.MutingMode != null)
                yield return new EditPropertyMutingModeVM(this, this._propertyOwner.MutingMode);

            if (this._propertyOwner.ISDChannel != null)
                yield return new EditPropertyISDChannelVM(this, this._propertyOwner.ISDChannel, this._existingElement);

            if (this._propertyOwner.OneShotMode != null)
                yield return new EditPropertyOneShotModeVM(this, this._propertyOwner.OneShotMode);

            if (this._propertyOwner.VoltageRange != null)
                yield return new EditPropertyVoltageRangeVM(this, this._propertyOwner.VoltageRange);

            if (this._propertyOwner.VirtualInputBitIndex != null)
                yield return new EditPropertyVirtualInputBitIndexVM(this, this._propertyOwner.VirtualInputBitIndex);

            if (this._propertyOwner.VirtualResetBitIndex != null)
                yield return new EditPropertyVirtualResetBitIndexVM(this, this._propertyOwner.VirtualResetBitIndex);

            if (this._propertyOwner.ResetOptions != null)
                yield return new EditPropertyResetOptionsVM(this, this._propertyOwner.ResetOptions);

            // The input class is offered only outside SC10. Once the primary input has sources or
            // the primary output has destinations, the class is locked by offering only its
            // current value; for example, an Equivalent class with one connected source can only
            // stay Equivalent.
            if (!this.RootVM.IsSC10 && this._propertyOwner.InputClass != null)
            {
                if (_propertyOwner.InputNodePrimary == null || _propertyOwner.OutputNodePrimary == null)
                {
                    // Both primary nodes must exist whenever the owner has an InputClass.
                    throw new NullReferenceException();
                }

                if (_propertyOwner.InputNodePrimary.ConnectedSources.Count == 0 &&
                    _propertyOwner.OutputNodePrimary.TotalConnectedDestinations == 0)
                {
                    yield return new EditPropertyEnumVM<InputClassType>(this, this._propertyOwner.InputClass);
                }
                else
                {
                    List<InputClassType> possibleList = new List<InputClassType>();
                    possibleList.Add(_propertyOwner.InputClass.Value);
                    yield return new EditPropertyEnumVM<InputClassType>(this, this._propertyOwner.InputClass, possibleList);
                }
            }

            // Collapsible input nodes, except TerminalAssignment_SC10, get visibility editors, and
            // the output control joins this group.
            List<EditPropertyVM> nodeVisibilities = new List<EditPropertyVM>();
            foreach (InputNode prop in this._propertyOwner.OfType<InputNode>())
            {
                if (prop.IsCollapsible && prop.Type != PropertyType.TerminalAssignment_SC10)
                    nodeVisibilities.Add(new EditPropertyNodeVisibilityVM(this, prop));
            }

            if (this._propertyOwner.OutputControl != null)
                nodeVisibilities.Add(new EditPropertyOutputControlVM(this, this._propertyOwner.OutputControl));

            // A source-count editor is offered only for nodes whose minimum and maximum connection
            // counts differ.
            List<EditPropertyNodeSourceCountVM> nodeInputCounts = new List<EditPropertyNodeSourceCountVM>();
            foreach (InputNode prop in this._propertyOwner.OfType<InputNode>())
            {
                if (prop.MinimumConnections != prop.MaximumConnections)
                    nodeInputCounts.Add(new EditPropertyNodeSourceCountVM(this, prop));
            }

            if (nodeVisibilities.Count > 0 || nodeInputCounts.Count > 0)
            {
                // The mandatory-signals header comes before its members. It stays visible while
                // any member is visible: eh recomputes this on each member change, and the first
                // call with null arguments sets the starting state, since the lambda ignores its
                // arguments.
                EditPropertyGroupLabelVM header =
                    new EditPropertyGroupLabelVM(this, new KeyTextVM(TextKey.MandatorySignals));
                yield return header;

                PropertyChangedEventHandler eh =
                    (s, e) => header.Visible =
                        nodeInputCounts.Any(o => o.Visible) || nodeVisibilities.Any(o => o.Visible);
                eh(null, null);
                foreach (EditPropertyVM vm in nodeVisibilities)
                {
                    yield return vm;
                    vm.PropertyChanged += eh;
                }

                foreach (EditPropertyNodeSourceCountVM vm in nodeInputCounts)
                {
                    yield return vm;
                    vm.PropertyChanged += eh;
                }
            }

            // Inversion editors for invertible output nodes start hidden when the input class is
            // Discrepant.
            var inversionProperties = this._propertyOwner
                .OfType<OutputNode>()
                .Where(prop => prop.IsInvertible)
                .ToArray();

            if (inversionProperties.Count() > 0)
            {
                foreach (OutputNode prop in inversionProperties)
                {
                    var inputInversion = new EditPropertyOutputNodeInversionVM(this, prop);
                    if (_propertyOwner.InputClass != null && _propertyOwner.InputClass.Value == InputClassType.Discrepant)
                    {
                        inputInversion.Visible = false;
                    }
                    yield return inputInversion;
                }
            }

            // Each invertible input node with at least one enabled source gets a labelled group
            // with one inversion editor per source. Editors for disabled sources are still created
            // but hidden, so they can be shown later; with a Discrepant class the whole group
            // starts hidden.
            foreach (var prop in this._propertyOwner.OfType<InputNode>().Where(prop => prop.IsInvertible))
            {
                if (prop.EnabledSourcesCount > 0)
                {
                    var propType = TextVM.FromPropertyType(prop.Type);
                    var header =
                        new EditPropertyGroupLabelVM(this,
                            new FormatTextVM(new KeyTextVM(TextKey.NodeInversion_Label), propType));
                    if (_propertyOwner.InputClass != null && _propertyOwner.InputClass.Value == InputClassType.Discrepant)
                    {
                        header.Visible = false;
                    }
                    yield return header;
                    foreach (var source in prop.Sources)
                    {
                        var editor = new EditPropertyNodeSourceInversionVM(this, prop, source);
                        editor.Visible = source.IsEnabled;
                        if (_propertyOwner.InputClass != null && _propertyOwner.InputClass.Value == InputClassType.Discrepant)
                        {
                            editor.Visible = false;
                        }
                        yield return editor;
                    }
                }
            }

            // Mutable input nodes with enabled sources get a muting group on the same pattern: a
            // header and one editor per source, visible while that source is enabled.
            foreach (var prop in this._propertyOwner.OfType<InputNode>().Where(prop => prop.IsMutable))
            {
                if (prop.EnabledSourcesCount > 0)
                {
                    var propType = TextVM.FromPropertyType(prop.Type);
                    var header = new EditPropertyGroupLabelVM(this,
                        new FormatTextVM(new KeyTextVM(TextKey.NodeMutingInputWhenOffLabel), propType));
                    yield return header;
                    foreach (var source in prop.Sources)
                    {
                        var editor = new EditPropertyNodeSourceMutingVM(this, prop, source);
                        editor.Visible = source.IsEnabled;
                        yield return editor;
                    }
                }
            }
            // The muting time limit is shown only while the MutePair1 node is visible, and it
            // follows later visibility changes of that node.
            if (this._propertyOwner.Muting != null)
            {
                EditPropertyTimeVM mutingTimeLimit = new EditPropertyTimeVM(this, this._propertyOwner.Muting, TextVM.Create(TextKey.Muting));
                var mutePair1 = this._propertyOwner.OfType<InputNode>().FirstOrDefault(p => p.Type == PropertyType.MutePair1);
                if (mutePair1 != null)
                {
                    PropertyChangedEventHandler eh = (s, e) => mutingTimeLimit.Visible = (mutePair1.Visibility == NodeVisibility.Visible);
                    mutePair1.PropertyChanged += eh;
                    eh(null, null);
                }

                yield return mutingTimeLimit;
            }

            if (this._propertyOwner.MaximumEnablingTime != null)
            {
                yield return new EditPropertyTimeVM(this, this._propertyOwner.MaximumEnablingTime, TextVM.FromPropertyType(this._propertyOwner.MaximumEnablingTime.Type));
            }
                

            // OutputDelay appears here only for FenretiaSafetyOutput; every other type gets it in
            // the advanced list instead.
            if (this._propertyOwner.OutputDelay != null && this.ElementType == ElementType.FenretiaSafetyOutput)
            {
                yield return new EditPropertyOutputDelayVM(this, this._propertyOwner.OutputDelay);
            }

            if (this._propertyOwner.ManualUpstrokeSetting != null)
            {
                yield return new EditPropertyBooleanVM(this, this._propertyOwner.ManualUpstrokeSetting, new KeyTextVM(TextKey.ManualUpstrokeSetting));
            }
            if (this._propertyOwner.IsSingleSignalInitiation != null)
            {
                yield return new EditPropertyBooleanVM(this, this._propertyOwner.IsSingleSignalInitiation, new KeyTextVM(TextKey.IsSingleSignalInitiation));
            }
            if (this._propertyOwner.IsPressDualPressure != null)
            {
                yield return new EditPropertyPressDualPressure(this, this._propertyOwner.IsPressDualPressure);
            }
            if (this._propertyOwner.HasClosedLoopOutputControl != null)
            {
                yield return new EditPropertyBooleanVM(this, this._propertyOwner.HasClosedLoopOutputControl, new KeyTextVM((TextKey.HasClosedLoopOutputControl)));
            }
                
            if (this._propertyOwner.InchPeriod != null)
            {
                yield return new EditPropertyInchPeriodVM(this, this._propertyOwner.InchPeriod, new KeyTextVM(TextKey.ClosedLoopInchSettings));
            }
            if (this._propertyOwner.InchDutyCycle != null)
            {
                yield return new EditPropertyInchOnTimeVM(this, this._propertyOwner.InchDutyCycle, new KeyTextVM(TextKey.ClosedLoopInchOnTime));
            }
            if (this._propertyOwner.ClosedLoopOutputs != null)
            {
                yield return new EditPropertyClosedLoopOutputsVM(this, this._propertyOwner.ClosedLoopOutputs);
            }
            
        }

        /// <summary>
        /// Iterator for the advanced editors, in on-screen order. Several editors here track node
        /// or mode changes, so their visibility follows the model.
        /// </summary>
        private IEnumerable<EditPropertyVM> CreateAdvancedPropertyVMs()
        {
            if (this._propertyOwner.BypassOverrideMode != null)
            {
                EditPropertyBypassOverrideMode  editProperty = new EditPropertyBypassOverrideMode(this,
                        this._propertyOwner.BypassOverrideMode);
                yield return editProperty;
            }
            // The bypass time limit follows the visibility of the bypass input node when that node
            // exists; otherwise it stays visible.
            if (this._propertyOwner.BypassTimeLimit != null)
            {
                EditPropertyTimeVM editor = new EditPropertyTimeVM(this, this._propertyOwner.BypassTimeLimit, TextVM.Create(TextKey.BypassTime));
                if (this._propertyOwner.InputNodeBypass != null)
                {
                    var input = this._propertyOwner.InputNodeBypass;
                    editor.Visible = (input.Visibility == NodeVisibility.Visible);

                    input.PropertyChanged += (s, e) => editor.Visible = (input.Visibility == NodeVisibility.Visible);
                }

                yield return editor;
            }

            if (this._propertyOwner.InputActiveLockout != null)
            {
                yield return new EditPropertyBoolInputActiveLockoutVM(this,
                    this._propertyOwner.InputActiveLockout);
            }

            if (this._propertyOwner.InputNodeAVM != null)
            {
                List<EditPropertyTimeVM> editors = new List<EditPropertyTimeVM>();
                foreach (var source in _propertyOwner.InputNodeAVM.Sources)
                {
                    // Editors are numbered from 1 by the source's position, so the third source is
                    // labelled with "3". Each one starts visible only if its source is enabled.
                    int i = _propertyOwner.InputNodeAVM.Sources.ToList().IndexOf(source) + 1;
                    var header = new FormatTextVM(new KeyTextVM(TextKey.AVMMonitoringLimit_Prefix),
                        new StringTextVM(i.ToString()));
                    var editor = new EditPropertyTimeAVMMonitoringLimitVM(this, source, header);
                    editor.Visible = source.IsEnabled;
                    editors.Add(editor);
                    yield return editor;
                }

                // Any property change of the AVM input node sets all monitoring-limit editors to
                // the node's visibility, which overrides their per-source starting state.
                Action<object, object> handler = (s, e) =>
                {
                    foreach (var editor in editors)
                    {
                        editor.Visible = (this._propertyOwner.InputNodeAVM.Visibility == NodeVisibility.Visible);
                    }
                };
                _propertyOwner.InputNodeAVM.PropertyChangedWeakSubscribe(editors, (t, s, e) => handler(s, e));
            }

            if (this._propertyOwner.LinkToSafetyOutputSelector != null)
            {
                yield return new EditPropertySafetyOutputWithOffDelay(this,
                    this._propertyOwner.LinkToSafetyOutputSelector);
            }

            if (this._propertyOwner.Simultaneity != null)
            {
                EditPropertyEnumSimultaneity editor = new EditPropertyEnumSimultaneity(this,
                    this._propertyOwner.Simultaneity);
                yield return editor;
            }

            // A shared debounce header is shown when either debounce direction exists. The labels
            // depend on the element type.
            if (this._propertyOwner.DebounceTimeClosedOpen != null ||
                this._propertyOwner.DebounceTimeOpenClosed != null)
            {
                yield return
                    new EditPropertyGroupLabelVM(this, new KeyTextVM(TextKey.DebounceTimeLabel));

                if (this._propertyOwner.DebounceTimeClosedOpen != null)
                {
                    TextVM labelClosedOpen = GetDebounceTimeClosedOpenPropertyLabel(ElementType);
                    yield return new EditPropertyTimeOpenCloseVM(this,
                        this._propertyOwner.DebounceTimeClosedOpen, labelClosedOpen);
                }

                if (this._propertyOwner.DebounceTimeOpenClosed != null)
                {
                    TextVM labelOpenClosed = GetDebounceTimeOpenedClosePropertyLabel(ElementType);
                    yield return new EditPropertyTimeOpenCloseVM(this,
                        this._propertyOwner.DebounceTimeOpenClosed, labelOpenClosed);
                }
            }

            // The muting end delay is shown only while the muting mode is Parallel, and it follows
            // later mode changes.
            if (this._propertyOwner.MutingEndDelay != null)
            {
                EditPropertyTimeVM editor = new EditPropertyTimeVM(this,
                    this._propertyOwner.MutingEndDelay, TextVM.Create(TextKey.MutingEndDelay));

                if (this._propertyOwner.MutingMode != null)
                {
                    var prop = this._propertyOwner.MutingMode;
                    editor.Visible = (prop.Value == MutingModeType.Parallel);
                    prop.PropertyChangedWeakSubscribe(editor,
                        (t, s, e) => t.Visible = (prop.Value == MutingModeType.Parallel));
                }

                yield return editor;
            }

            if (this._propertyOwner.MonitoredReset != null)
            {
                yield return new EditPropertyMonitoredResetVM(this, this._propertyOwner.MonitoredReset);
            }

            if (this._propertyOwner.OutputDelay != null && this.ElementType != ElementType.FenretiaSafetyOutput)
            {
                yield return new EditPropertyOutputDelayVM(this, this._propertyOwner.OutputDelay);
            }

            if (this._propertyOwner.PowerUpMode != null)
            {
                yield return new EditPropertyPowerUpModeVM(this, this._propertyOwner.PowerUpMode);
            }
        }

        /// <summary>
        /// Returns zero or one generic editor for a property no other editor claimed. The first
        /// matching type check wins, so narrower types are tested before broader ones: Note before
        /// TextString, NetworkTimeout inside TimeLimit, and the excluded flags inside Boolean.
        /// </summary>
        private IEnumerable<EditPropertyVM> CreatePropertyViewModels(Property.Base property)
        {
            if (property is TextString)
            {
                if (property is Note)
                {
                    yield return new EditPropertyTextMultiLineVM(this, (TextString)property);
                }
                else
                {
                    yield return new EditPropertyTextVM(this, (TextString)property);
                }
            }
            else if (property is Property.Selections.Module)
            {
                // Module and circuit selections get editors only for the InputCommon, SSIAdvanced
                // and OutputAdvanced categories; otherwise they yield nothing.
                switch (this.ElementCategory)
                {
                    case CategoryType.InputCommon:
                    case CategoryType.SSIAdvanced:
                    case CategoryType.OutputAdvanced:
                        yield return new EditPropertyModuleVM(this, (Property.Selections.Module)property);
                        break;
                }
            }
            else if (property is Property.Circuit)
            {
                switch (this.ElementCategory)
                {
                    case CategoryType.InputCommon:
                    case CategoryType.SSIAdvanced:
                    case CategoryType.OutputAdvanced:
                        yield return new EditPropertyCircuitVM(this, (Property.Circuit)property, this.PropertyOwner.Module);
                        break;
                }
            }
            else if (property is TimeLimit)
            {
                // NetworkTimeout gets no editor, unlike other time limits.
                if (property is NetworkTimeout)
                    yield break;

                yield return new EditPropertyTimeVM(this, (TimeLimit)property, TextVM.FromPropertyType(property.Type));
            }
            else if (property is ManualResetInput)
            {
                yield return new EditPropertyManualResetVM(this, (ManualResetInput)property);
            }
            else if (property is MutingBlock)
            {
                yield return new EditPropertyMutingBlockVM(this, (MutingBlock)property);
            }
            else if (property is BypassBlock)
            {
                yield return new EditPropertyBypassBlockVM(this, (BypassBlock)property);
            }
            else if (property is SafetyOutputDelay)
            {
                yield return new EditPropertyOutputDelayVM(this, (SafetyOutputDelay)property);
            }
            else if (property is Property.Node)
            {
            }
            else if (property is VirtualStatusOutputNumber)
            {
                // A virtual status output number gets an editor unless both Profinet and EtherCAT
                // are enabled.
                if (!_project.ProjectProperties.ProfinetEnabled.Value || !_project.ProjectProperties.EthercatEnabled.Value)
                {
                    yield return new EditPropertyVirtualOutputVM(this, (VirtualStatusOutputNumber) property);
                }
            }
            else if (property is Selections.Input)
            {
                yield return new EditPropertyInputVM(this, (Selections.Input)property);
            }
            else if (property is Selections.FunctionBlock)
            {
                yield return new EditPropertyFunctionBlockVM(this, (Selections.FunctionBlock)property);
            }
            else if (property is Selections.PressFunctionBlock)
            {
                yield return new EditPropertyPressFunctionBlockSelectionVM(this, (Selections.PressFunctionBlock)property);
            }
            else if (property is Selections.SafetyOutput)
            {
                yield return new EditPropertyOutputVM(this, (Selections.SafetyOutput)property);
            }
            else if (property is SignalConvention)
            {
                yield return new EditPropertyEnumVM<SignalConventionType>(this, (SignalConvention)property);
            }
            else if (property is FlashingRate)
            {
                if (!this.RootVM.IsSC10)
                {
                    yield return new EditPropertyEnumVM<FlashingRateType>(this, (FlashingRate)property);
                }
            }
            else if (property is Property.Enumerations.PowerUpMode)
            {
                yield return new EditPropertyPowerUpModeVM(this, (Property.Enumerations.PowerUpMode)property);
            }
            else if (property is Property.Boolean)
            {
                // ProfinetEnabled, EthercatEnabled and Is24VoltageModel get no editor; every other
                // boolean gets a check box labelled by its property type.
                if (!(property is ProfinetEnabled) && !(property is EthercatEnabled) && !(property is Is24VoltageModel))
                    yield return new EditPropertyBooleanVM(this, (Property.Boolean)property, TextVM.FromPropertyType(property.Type));
            }
            else if (property is ProjectDate)
            {
                yield return new EditPropertyProjectDateVM(this, property as ProjectDate);
            }
            else if (property is VirtualInputBitIndex)
            {
                yield return new EditPropertyVirtualInputBitIndexVM(this, (VirtualInputBitIndex) property);
            }
            else if (property is VirtualResetBitIndex)
            {
                yield return new EditPropertyVirtualResetBitIndexVM(this, (VirtualResetBitIndex) property);
            }
            else if(property is PressControlColorConfig)
            {
                // The editor is built from the owner's PressControlColorConfig and linked to the
                // first circuit editor in the basic list. That link is null when the basic list
                // holds no circuit editor.
                EditPropertyPressControlColorConfigVM propertyVM = new EditPropertyPressControlColorConfigVM(this, this._propertyOwner.PressControlColorConfig);
                EditPropertyVM circuitProperty = _basicHandlers.FirstOrDefault(p => p is EditPropertyCircuitVM);
                propertyVM.CircuitPropertyVM = circuitProperty as EditPropertyCircuitVM;
                yield return propertyVM;
            }
        }

        /// <summary>
        /// Falls back to the generic test-pulse debounce label for any element type not named in
        /// the switch.
        /// </summary>
        private TextVM GetDebounceTimeClosedOpenPropertyLabel(ElementType elementType)
        {
            TextVM labelText = TextVM.Create(TextKey.PreFunctional_TestPulseDebounceTime);
            switch (elementType)
            {
                case ElementType.SafetyInput: 
                    // FOTE Closed - Open debounce
                    labelText = TextVM.Create(TextKey.DebounceFOTEClosedOpenLabel);
                    break;
                case ElementType.DynamicSignalPair:
                    // DSP Closed - Open debounce
                    labelText = TextVM.Create(TextKey.DebounceDSPClosedOpenLabel);
                    break;
            }
            return labelText;
        }

        private TextVM GetDebounceTimeOpenedClosePropertyLabel(ElementType elementType)
        {
            TextVM labelText = TextVM.Create(TextKey.PreFunctional_TestPulseDebounceTime2);
            switch (elementType)
            {
                case ElementType.SafetyInput:
                    // FOTE Open - Closed debounce
                    labelText = TextVM.Create(TextKey.DebounceFOTEOpenClosedLabel);
                    break;
                case ElementType.DynamicSignalPair:
                    // DSP Open - Closed debounce
                    labelText = TextVM.Create(TextKey.DebounceDSPOpenClosedLabel);
                    break;
            }
            return labelText;
        }

        /// <summary>
        /// Until a header is assigned, every read builds a fresh title. Muting settings are titled
        /// with the muting menu text, and every other element uses its element type name.
        /// </summary>
        public ViewModelBase Header
        {
            get
            {
                if (this._header == null)
                {
                    // Title
                    KeyTextVM editPropertiesName = new KeyTextVM(TextKey.Add_Prefix_ElementName);

                    if(ElementType == ElementType.MutingSettings) //Show "Muting" in title
                    {
                        return new FormatTextVM(editPropertiesName, TextVM.FromTextKey(TextKey.MutingMenuItem));
                    }
                    else
                    {
                        return new FormatTextVM(editPropertiesName, TextVM.FromElementType(this.ElementType));
                    }
                }

                return this._header;
            }

            set
            {
                this.Set(() => this.Header, ref this._header, value);
            }
        }
        private ViewModelBase _header;

        /// <summary>
        /// Built on first read, which may already happen in the constructor. It wraps a filtered
        /// copy of the basic editors that keeps only Visible ones, or keeps null entries as they
        /// are, and casts the editors to ViewModelBase for the stacked view.
        /// </summary>
        public StackedItemsVM BasicProperties
        {
            get
            {
                if (_basicProperties == null)
                {
                    var list = _basicHandlers.CreateFilteredCopy(vm => (vm != null) ? vm.Visible : true);

                    var castedList = list.CreateCastFromTo<EditPropertyVM, ViewModelBase>(ep => ep, vmb =>
                    {
                        return (EditPropertyVM) vmb;
                    });
                    _basicProperties = new StackedItemsVM();
                    _basicProperties.Items = castedList;
                }
                return _basicProperties;
            }
        }
        private StackedItemsVM _basicProperties;

        /// <summary>
        /// Same construction as BasicProperties, over the advanced editors.
        /// </summary>
        public StackedItemsVM AdvancedProperties
        {
            get
            {
                if (this._advancedProperties == null)
                {

                    var list = _advancedHandlers.CreateFilteredCopy(vm => (vm != null) ? vm.Visible : true);

                    CastBulkObservableCollection<EditPropertyVM, ViewModelBase> castedList = list.CreateCastFromTo<EditPropertyVM, ViewModelBase>(ep => ep, vmb =>
                    {
                        return (EditPropertyVM)vmb;
                    });
                    this._advancedProperties = new StackedItemsVM();
                    _advancedProperties.Items = castedList;
                }

                return this._advancedProperties;
            }
        }
        private StackedItemsVM _advancedProperties;

        /// <summary>
        /// Created on first read and then kept. A physical name editor is used when the owner has a
        /// Module, a plain one when it has only a Name, and the result is null when it has neither.
        /// </summary>
        public EditPropertyVM NameEditor
        {
            get
            {
                if (this._nameEditor == null)
                {
                    if (this._propertyOwner.Module != null)
                    {
                        this._nameEditor = new EditPropertyNamePhysicalVM(this, this._propertyOwner.Name, this._propertyOwner.Module);
                    }
                    else if (this._propertyOwner.Name != null)
                    {
                        this._nameEditor = new EditPropertyNameVM(this, this._propertyOwner.Name);
                    }
                }

                return this._nameEditor;
            }
        }
        private EditPropertyVM _nameEditor;

        public StackedItemsVM EditArea
        {
            get
            {
                if (this.IsAdvancedMode)
                {
                    return this.AdvancedProperties;
                }
                else
                {
                    return this.BasicProperties;
                }
            }
        }

        public ElementType ElementType
        {
            get
            {
                return this._elementType;
            }
        }

        /// <summary>
        /// Taken from the existing element when there is one; otherwise looked up from the
        /// descriptor for the element type.
        /// </summary>
        public CategoryType ElementCategory
        {
            get
            {
                if (this.ExistingElement != null)
                    return this.ExistingElement.Category;

                return this.ElementDescriptor.CategoryType;
            }
        }

        public bool IsNew
        {
            get
            {
                if (this._existingElement != null)
                {
                    return false;
                }

                return true;
            }
        }

        public ElementDescriptor ElementDescriptor
        {
            get
            {
                return ElementDescriptorDictionary.LookupByElementType(this._elementType);
            }
        }

        public Element.Base ExistingElement
        {
            get
            {
                return this._existingElement;
            }
        }

        public Property.Owner PropertyOwner
        {
            get
            {
                return this._propertyOwner;
            }
        }

        public Project Project
        {
            get
            {
                return this._project;
            }
        }

        /// <summary>
        /// Switching mode also raises a change for EditArea, so the view swaps between the basic
        /// and advanced lists.
        /// </summary>
        public bool IsAdvancedMode
        {
            get
            {
                return this._isAdvancedMode;
            }
            set
            {
                this.Set(() => this.IsAdvancedMode, ref this._isAdvancedMode, value);
                this.RaisePropertyChanged(() => this.EditArea);
            }
        }
        private bool _isAdvancedMode;

        /// <summary>
        /// Join, Split and Delete are included only if they can execute at the moment the sequence
        /// is enumerated. Save and Cancel are always included, last.
        /// </summary>
        public IEnumerable<ICommand> Commands
        {
            get
            {
                if (this.JoinCommand.CanExecute(null))
                {
                    yield return this.JoinCommand;
                }

                if (this.SplitCommand.CanExecute(null))
                {
                    yield return this.SplitCommand;
                }

                if (this.DeleteCommand.CanExecute(null))
                {
                    yield return this.DeleteCommand;
                }

                yield return this.SaveCommand;
                yield return this.CancelCommand;
            }
        }

        public List<EditPropertyProblem> ValidationIssues
        {
            get
            {
                return this._validationIssues;
            }
            set
            {
                this.Set(() => this.ValidationIssues, ref this._validationIssues, value);
            }
        }
        private List<EditPropertyProblem> _validationIssues = new List<EditPropertyProblem>();

        /// <summary>
        /// Executable only in basic mode, and only while the advanced list has at least one visible
        /// editor.
        /// </summary>
        public EditModeCommand AdvancedCommand
        {
            get
            {
                if (this._advancedCommand == null)
                {
                    this._advancedCommand =
                        new EditModeCommand(MessengerInstance,
                            () =>
                            {
                                this.IsAdvancedMode = true;
                            },
                            () => !IsAdvancedMode && AdvancedProperties.Items.Count > 0);
                    this._advancedCommand.Label = TextVM.FromTextKey(TextKey.Main_Advanced_Btn);
                }

                return this._advancedCommand;
            }
        }
        private EditModeCommand _advancedCommand;

        public EditModeCommand BasicCommand
        {
            get
            {
                if (this._basicCommand == null)
                {
                    _basicCommand =
                        new EditModeCommand(MessengerInstance,
                            () =>
                            {
                                IsAdvancedMode = false;
                            },
                            () => IsAdvancedMode);
                    this._basicCommand.Label = TextVM.FromTextKey(TextKey.Main_Basic_Btn);
                }

                return this._basicCommand;
            }
        }
        private EditModeCommand _basicCommand;

        public StandardCommand InfoCommand
        {
            get
            {
                if (this._infoCommand == null)
                {
                    this._infoCommand = new StandardCommand(OnInfo);
                    this._infoCommand.Label = TextVM.FromTextKey(TextKey.Edit_Info_Btn);
                }

                return this._infoCommand;
            }
        }
        private StandardCommand _infoCommand;

        /// <summary>
        /// A new ProjectSettings dialog opens the project settings help topic; every other case
        /// opens the help for the element type.
        /// </summary>
        private void OnInfo()
        {
            if (this.IsNew && _elementType == ElementType.ProjectSettings)
            {
                RootVM.ShowHelp(HelpTopic.PROJECT_SETTINGS);
            }
            else
            {
                RootVM.ShowHelp(_elementType);
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                if (this._deleteCommand == null)
                {
                    this._deleteCommand = new StandardCommand(OnDelete, CanDelete);
                    this._deleteCommand.Label = TextVM.FromTextKey(TextKey.Delete_Btn);
                }

                return this._deleteCommand;
            }
        }
        private StandardCommand _deleteCommand;

        /// <summary>
        /// Cancel runs first, which rolls back SC10 terminal changes and closes the dialog. The
        /// element is then deleted according to its kind, and listeners are told to unselect it.
        /// </summary>
        private void OnDelete()
        {
            this.CancelCommand.Execute(null);

            if (this.ExistingElement is IPhysicalElement)
            {
                this._project.DeleteEquipmentElement(this.ExistingElement);
            }
            if (this.ExistingElement is Block)
            {
                this._project.DeleteFunctionalBlock(this.ExistingElement as Block);
            }

            if (this.ExistingElement is VirtualStatusOutput)
            {
                this._project.DeleteVirtualStatusOutput(this.ExistingElement as VirtualStatusOutput);
            } 

            MessengerInstance.Send(new UnselectItemMessage(this.ExistingElement));
        }

        /// <summary>
        /// Deletion is offered only for existing physical elements, blocks and virtual status
        /// outputs, and never for safety outputs or project settings.
        /// </summary>
        private bool CanDelete()
        {
            if (this.IsNew)
                return false;
            if (ExistingElement == null)
                return false;
            if (ExistingElement is SafetyOutput)
                return false;
            if (ElementType == ElementType.ProjectSettings)
                return false;

            if (this.ExistingElement is IPhysicalElement || this.ExistingElement is Block || this.ExistingElement is VirtualStatusOutput)
                return true;

            return false;
        }

        public StandardCommand SplitCommand
        {
            get
            {
                if (this._splitCommand == null)
                {
                    this._splitCommand = new StandardCommand(OnSplit, CanSplit);
                    this._splitCommand.Label = TextVM.FromTextKey(TextKey.Split_Btn);
                }

                return this._splitCommand;
            }
        }
        private StandardCommand _splitCommand;

        /// <summary>
        /// Saves first, which also closes the dialog, and then splits the safety output.
        /// </summary>
        public void OnSplit()
        {
            this.SaveCommand.Execute(null);
            this._project.SplitSafetyOutput(this.ExistingElement as SafetyOutput);

            MessengerInstance.Send(new UnselectItemMessage(this.ExistingElement));
        }

        /// <summary>
        /// Requires an existing safety output that the project reports as splittable, with no
        /// invalid editors.
        /// </summary>
        public bool CanSplit()
        {
            return !this.IsNew && ExistingElement is SafetyOutput &&
                (this._project.IsSafetyOutputSplittable(this.ExistingElement as SafetyOutput)
                && _invalidHandlers.Count == 0);
        }

        public StandardCommand JoinCommand
        {
            get
            {
                if (this._joinCommand == null)
                {
                    this._joinCommand = new StandardCommand(OnJoin, CanJoin);
                    this._joinCommand.Label = TextVM.FromTextKey(TextKey.Join_Btn);
                }

                return this._joinCommand;
            }
        }
        private StandardCommand _joinCommand;

        /// <summary>
        /// Saves first, like OnSplit, and then joins the safety output.
        /// </summary>
        public void OnJoin()
        {
            this.SaveCommand.Execute(null);
            this._project.JoinSafetyOutput(this.ExistingElement as SafetyOutput);

            MessengerInstance.Send(new UnselectItemMessage(this.ExistingElement));
        }

        /// <summary>
        /// Unlike CanSplit, this does not depend on the editors being valid.
        /// </summary>
        public bool CanJoin()
        {
            return !this.IsNew && ExistingElement is SafetyOutput &&
                (this._project.IsSafetyOutputJoinable(this.ExistingElement as SafetyOutput));
        }

        /// <summary>
        /// In SC10 projects with remembered previous inputs, Cancel first restores those inputs'
        /// properties. It then raises RequestCloseStart with IsSaving false and closes.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (this._cancelCommand == null)
                {
                    this._cancelCommand = new StandardCommand(
                        () =>
                        {
                            if (this.RootVM.IsSC10 && _project.PreviousInputNames.Count > 0)
                            {
                                this.Rollback();
                            }

                            RequestCloseStart?.Invoke(this, new ClosingEventArgs() { IsSaving = false });
                            Close();
                        });
                    _cancelCommand.Label = TextVM.FromTextKey(TextKey.Save_Cancel_Btn);
                }
                return this._cancelCommand;
            }
        }
        private StandardCommand _cancelCommand;

        /// <summary>
        /// Closing the dialog by other means behaves exactly like Cancel, including the SC10
        /// rollback.
        /// </summary>
        public override ICommand CancelCloseCommand
        {
            get
            {
                return this.CancelCommand;
            }
        }

        public StandardCommand SaveCommand
        {
            get
            {
                if (this._saveCommand == null)
                {
                    // CanSaveIsd is read only when the command re-queries its state, which happens
                    // whenever the set of invalid editors changes.
                    this._saveCommand = new StandardCommand(OnSave, () => this._invalidHandlers.Count == 0 && _canSaveIsd);
                    this._saveCommand.Label = TextVM.FromTextKey(TextKey.Save_Btn);
                }

                return this._saveCommand;
            }
        }

        private bool _canSaveIsd = true;
        public bool CanSaveIsd
        {
            get
            {
                return _canSaveIsd;
            }
            set
            {
                this._canSaveIsd = value;
            }
        }
        private StandardCommand _saveCommand;

        /// <summary>
        /// The order is fixed: announce closing, pass the owner to the save callback, settle the
        /// SC10 terminal state, close, and then run follow-ups for press controls and inverted
        /// logic. Those follow-ups may show alerts or open other editors after this dialog has
        /// closed.
        /// </summary>
        private void OnSave()
        {
            RequestCloseStart?.Invoke(this, new ClosingEventArgs() { IsSaving = true });
            bool singleChannelChanged = false;
            // A single-channel FenretiaI_E_Stop whose first destination belongs to a
            // PressControlInputsWithSQS block without a visible mute sensor node sends an SQS
            // single-channel change message. The save callback is then skipped, while the rest of
            // OnSave still runs.
            if (_elementType == ElementType.FenretiaI_E_Stop)
            {
                if(_propertyOwner.Circuit.CircuitValue.IsSingleChannel && _propertyOwner.OutputNodePrimary.TotalConnectedDestinations > 0)
                {
                    var input = _propertyOwner.OutputNodePrimary.Destinations[0];
                    var inputOwner = input.Owner;
                    if (input.Owner.Parent is PressControlInputsWithSQS)
                    {
                        if (inputOwner.InputNodePressControlMuteSensor.Visibility != NodeVisibility.Visible)
                        {
                            singleChannelChanged = true;
                            MessengerInstance.Send(new SQSSingleChannelChangeMessage());
                        }
                    }
                }
            }
            if (!singleChannelChanged)
            {
                using(ViewModelBase.EnterTimedSection(_log, "OnSave")){
                    _onSave(this._propertyOwner);
                }
            }
            
       
            // For each remembered input whose saved circuit shares no terminal with the edited
            // circuit, the remembered properties are put back. This is done only when none of the
            // input's current shared terminals is at MaximumUsers. For example, if the edited
            // circuit still uses one of input j's old terminals, input j keeps its merged
            // terminals.
            if (RootVM.IsSC10 && !_project.Modules[0].Properties.DisableTestPulse.Value && _project.PreviousInputNames.Count > 0)
            {
                if (_propertyOwner.Circuit != null)
                {
                    for (int j = 0; j < _project.PreviousInputProperties.Count; j++)
                    {
                        bool circuitMatch = false;

                        foreach (Terminals.Terminal term in _project.PreviousInputProperties[j].Circuit.TerminalsValue)
                        {
                            if (_propertyOwner.Circuit.TerminalsValue.Contains(term))
                            {
                                circuitMatch = true;
                                break;
                            }
                        }

                        if (!circuitMatch)
                        {
                            foreach (Input input in _project.Inputs)
                            {
                                if (input.FullName == _project.PreviousInputNames[j])
                                {
                                    var infinite = input.Properties.Circuit.TerminalsValue
                                    .Where(t => t.IsSharing && t.TotalUsers == t.MaximumUsers).Count() == 0;
                                    if (infinite)
                                    {
                                        if (_project.PreviousInputProperties[j] == null)
                                        {
                                            throw new Exception("EditPropertiesVM.OnClose: properties not found.");
                                        }

                                        _project.UpdateElementProperties(input, _project.PreviousInputProperties[j]);
                                    }

                                }
                            }
                        }
                    }


                }
                // The remembered lists are always cleared after a save in this branch, so a later
                // Cancel has nothing left to restore.
                _project.PreviousInputNames.Clear();
                _project.PreviousInputProperties.Clear();
                _isModifiedCount = 0;
            }

            //To update physical orders of inputs depending on circuit type where possible if physical order on SIB is not determined yes(Circuit type does not match with any of inputs on SIBs).
            if (RootVM.IsSC10 && !this._project.Modules[0].Properties.DisableTestPulse.Value )
            {
                // An existing input element whose circuit type changed and whose terminal set
                // differs from the opening snapshot leads to the project's physical inputs being
                // rearranged. _originalTerminals must have been captured by ExistingState.
                if (ExistingElement != null
                    && IsInputType(_existingElement.Type)
                    && !DoesCircuitTypeMatch(_orginalCircuitType, _propertyOwner.Circuit.CircuitValue.Type)
                    && !DoTerminalsMatch(_propertyOwner.Circuit.TerminalsValue))
                {
                    _project.RearrangePhysicalInputs();
                }
            }
            if(this._originalTerminals != null)
            {
                this._originalTerminals.Clear();
            }
            this.Close();

            Element.Base parentElement = this._propertyOwner.Parent;


            // The press control follow-ups run only after the dialog has closed, so any alert or
            // editor they open appears on its own.
            if (parentElement is PressControl)
            {
                HandleInputNodePressControlModePropertyChange();
                HandleInputNodePressControlInputsPropertyChange();

            }

            if (parentElement is PressControlInputsWithSQS)
            {
                HandleSQSPropertyChange();
            }
            // XM_FC, XM_FO and NOT elements send an inverted-logic message after every save, not
            // only when they are created.
            if (_elementType == ElementType.XM_FC || _elementType == ElementType.XM_FO 
                || _elementType == ElementType.NOT)
            {
                MessengerInstance.Send(new InvertedLogicCreatedMessage());
            }
        }

        private bool DoesCircuitTypeMatch(CircuitType a, CircuitType b)
        {
            if (a != b)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Element types treated as inputs when deciding whether to rearrange physical inputs;
        /// every other type returns false.
        /// </summary>
        private static bool IsInputType(ElementType type)
        {
            switch (type)
            {
                case ElementType.CompactSafetyInput_SC10:
                case ElementType.ControlledInterlock_SC10:
                case ElementType.ControlledInterlockHandle_SC10:
                case ElementType.DynamicSignalPair:
                case ElementType.FourPosSelectorSwitch_SC10:
                case ElementType.FOTEJunction_SC10:
                case ElementType.GateInterlock_SC10:
                case ElementType.HandHeldSafetyButton_SC10:
                case ElementType.IndustrialRemoteControl_SC10:
                case ElementType.Input_2AND_SC10:
                case ElementType.Input_3AND_SC10:
                case ElementType.Input_4AND_SC10:
                case ElementType.Input_ANTIVALENT_SC10:
                case ElementType.Input_CAT3_SC10:
                case ElementType.Input_CAT4_SC10:
                case ElementType.Input_NO_SC10:
                case ElementType.Input_PNP__SC10:
                case ElementType.SafetyInput:
                case ElementType.ThreePosSelectorSwitch_SC10:
                case ElementType.TwoHandHeldSafetyControlWithPluginModule_SC10:
                case ElementType.FenretiaI_E_Stop:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Restores every remembered input, matched by full name, from the remembered properties at
        /// the same index. The two lists must stay parallel, as PreMerge fills them together. Both
        /// lists are then cleared.
        /// </summary>
        private void Rollback()
        {
            if (RootVM.IsSC10 && _project.PreviousInputNames.Count > 0)
            {
                for (int j = 0; j < _project.PreviousInputNames.Count; j++)
                {

                    foreach (Input input in _project.Inputs)
                    {
                        if (input.FullName == _project.PreviousInputNames[j])
                        {
                            if (_project.PreviousInputProperties[j] == null)
                            {
                                throw new Exception("EditPropertiesVM.OnClose: properties not found.");
                            }
                            _project.UpdateElementProperties(input, _project.PreviousInputProperties[j]);
                        }
                    }

                }

                _project.PreviousInputNames.Clear();
                _project.PreviousInputProperties.Clear();
                _isModifiedCount = 0;
                if (this._originalTerminals != null)
                {
                    this._originalTerminals.Clear();
                }
            }
        }

        /// <summary>
        /// True when b has as many terminals as the snapshot and each of them appears in it. With
        /// duplicates, [a, a] matches a snapshot of [a, c], because only count and membership are
        /// checked.
        /// </summary>
        private bool DoTerminalsMatch(List<Terminals.Terminal> b)
        {
            if (b.Count != _originalTerminals.Count)
            {
                return false;
            }
            foreach (var item in b)
            {
                if (!_originalTerminals.Contains(item))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the existing element's circuit type and terminal list, so later edits to the
        /// circuit cannot change the snapshot.
        /// </summary>
        private void ExistingState()
        {

            if (_existingElement != null && _existingElement.Properties.Circuit != null)
            {
                _orginalCircuitType = _existingElement.Properties.Circuit.CircuitValue.Type;
                _originalTerminals = new List<Terminals.Terminal>();
                foreach (Terminals.Terminal item in _existingElement.Properties.Circuit.TerminalsValue)
                {
                    _originalTerminals.Add(item);
                }
            }

        }
        /// <summary>
        /// Clears the remembered inputs, then decides whether shared terminals of InputCommon
        /// inputs should be merged. If so, the other inputs' open shared terminals are pointed at
        /// those of one chosen input. The previous properties of each changed input are remembered
        /// so that Cancel or Save can restore them.
        /// </summary>
        private void PreMerge()
        {
            _project.PreviousInputNames.Clear();
            _project.PreviousInputProperties.Clear();

            // An open shared terminal is one that is sharing and not full; each is counted once,
            // even if several inputs use it.
            List<Terminals.Terminal> mixedTerm = new List<Terminals.Terminal>();

            //take mixed terminals from project
            foreach (Input input in _project.Inputs)
            {
                if (input.Category == CategoryType.InputCommon)
                {
                    foreach (Terminals.Terminal item in input.Properties.Circuit.TerminalsValue)
                    {
                        if (item.IsSharing && !item.TerminalFull && !mixedTerm.Contains(item))
                        {
                            mixedTerm.Add(item);
                        }
                    }
                }
            }

            //take allinputs from project
            List<Terminals.Terminal> allInputs = new List<Terminals.Terminal>();
            // multiInputs holds each input with at least one open shared terminal. allInputs
            // collects the distinct non-sharing terminals.
            List<Input> multiInputs = new List<Input>();
            foreach (Input input in _project.Inputs)
            {
                if (input.Category == CategoryType.InputCommon)
                {
                    foreach (Terminals.Terminal item in input.Properties.Circuit.TerminalsValue)
                    {
                        if (item.IsSharing && !item.TerminalFull && !multiInputs.Contains(input))
                        {
                            multiInputs.Add(input);
                        }

                        if (!item.IsSharing && !allInputs.Contains(item))
                        {
                            allInputs.Add(item);
                        }
                    }
                }
            }

            bool needMerge = false;

            // Merging is needed when there are fewer than 4 status outputs and the open shared
            // terminals plus status outputs make exactly 4. For example, 1 status output and 3
            // open shared terminals trigger it. It is also needed when there are at least 6
            // non-sharing terminals and 2 or more multi-inputs, with fewer than 4 status outputs.
            if (_project.StatusOutputs.Count < 4 && mixedTerm.Count + _project.StatusOutputs.Count == 4)
            {
                needMerge = true;
            }
            if (allInputs.Count >= 6 && multiInputs.Count >= 2 && _project.StatusOutputs.Count < 4)
            {
                needMerge = true;
            }

            if (needMerge)
            {
                int best = 0;
                Input bestInput = null;
                int bestIndex = 0;


                // The chosen input has the most open shared terminals, and ties go to the
                // earliest. If the edited element is itself a multi-input, only it can be chosen,
                // and it must have at least one open terminal.
                bool existingIsMulti = multiInputs.Where(inp => inp.FullName == _existingElement.FullName).Count() > 0;
                for (int i = 0; i < multiInputs.Count; i++)
                {
                    int open = 0;

                    foreach (Terminals.Terminal item in multiInputs[i].Properties.Circuit.TerminalsValue)
                    {
                        if (item.IsSharing && !item.TerminalFull)
                        {
                            open++;
                        }

                    }

                    if (open > best)
                    {
                        if (existingIsMulti)
                        {
                            if (multiInputs[i].FullName == _existingElement.FullName)         // check if the one with most to fill is not based on circuit
                            {                                                                 //when new circuit addition with more sharing terminals thab existing circuit select the one ignore it
                                                                                              // if selected select best as normal
                                best = open;
                                bestInput = multiInputs[i];
                                bestIndex = i;

                            }
                        }
                        else
                        {
                            best = open;
                            bestInput = multiInputs[i];
                            bestIndex = i;
                        }

                    }
                }
                if (bestInput == null)
                {
                    return;
                }
                // The target terminals are the chosen input's open shared terminals, in circuit
                // order, read from a copy of its properties.
                List<Terminals.Terminal> mixedTerminals = new List<Terminals.Terminal>();
                foreach (Terminals.Terminal item in bestInput.Properties.CreateCopy().Circuit.TerminalsValue)
                {
                    if (item.IsSharing && !item.TerminalFull)
                    {
                        mixedTerminals.Add(item);
                    }
                }

                Terminals.Terminal[] alterationElements = new Terminals.Terminal[multiInputs.Count];
                Property.Owner[] alterationOwner = new Property.Owner[multiInputs.Count];
                int[] alterationElementsPos = new int[mixedTerminals.Count];



                // Every other multi-input gets a copy whose open shared terminals are replaced in
                // turn with the target terminals. A replacement is made only while that target
                // still has room once earlier replacements are counted, its pin differs, and the
                // copy does not already contain it. For example, targets T1 and T2 replace the
                // input's open terminals S1 and S2 in that order.
                for (int i = 0; i < multiInputs.Count; i++)
                {
                    if (i != bestIndex)
                    {
                        Property.Owner alter = multiInputs[i].Properties.CreateCopy();
                        int pos = 0;
                        for (int j = 0; j < alter.Circuit.TerminalsValue.Count; j++)
                        {

                            if (alter.Circuit.TerminalsValue[j].IsSharing &&
                                bestIndex < mixedTerminals.Count &&
                                pos < mixedTerminals.Count &&
                                !alter.Circuit.TerminalsValue[j].TerminalFull &&
                                mixedTerminals[pos].TotalUsers + alterationElementsPos[pos] < mixedTerminals[pos].MaximumUsers &&
                                alter.Circuit.TerminalsValue[j].PinID != mixedTerminals[pos].PinID &&
                                !alter.Circuit.TerminalsValue.Contains(mixedTerminals[pos]))
                            {
                                alter.Circuit.TerminalsValue[j] = mixedTerminals[pos];
                                alterationElementsPos[pos]++;
                                pos++;
                            }
                        }
                        // A copy is stored for every other multi-input, even when none of its
                        // terminals was replaced, so each of them is recorded and updated below.
                        alterationOwner[i] = alter;
                    }
                }
                // The input's name and a copy of its current properties are remembered before the
                // altered copy is applied, keeping the two project lists parallel for Rollback and
                // OnSave.
                for (int i = 0; i < multiInputs.Count; i++)
                {
                    if (i != bestIndex)
                    {
                        if (alterationOwner[i] != null)
                        {
                            _project.PreviousInputNames.Add(multiInputs[i].FullName);
                            _project.PreviousInputProperties.Add(multiInputs[i].Properties.CreateCopy());
                            _project.UpdateElementProperties(multiInputs[i], alterationOwner[i]);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Tells RequestCloseStart listeners whether the dialog is closing through Save (true) or
        /// Cancel (false).
        /// </summary>
        public class ClosingEventArgs : EventArgs
        {
            public bool IsSaving { get; set; }
        }
        /// <summary>
        /// Logger for the class; OnSave uses it to time the save callback.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    }
}
