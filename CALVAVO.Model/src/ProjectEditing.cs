namespace CALVAVO.Model
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using CALVAVO.Model.Element;
    using CALVAVO.Model.FunctionBlock;
    using CALVAVO.Model.Functional;
    using CALVAVO.Model.Property;
    using CALVAVO.Model.Query;

    #endregion

    /// <summary>
    /// The edits the properties dialog makes: an element's properties replaced by an edited copy,
    /// the project's properties, split and join of safety outputs, and the blocks a
    /// press control adds for its mode and inputs.
    /// </summary>
    public partial class Project : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// The inputs (full names) the SC10 terminal merge changed while a dialog was open, and
        /// their properties before; the dialog puts them back on cancel.
        /// </summary>
        public readonly List<string> PreviousInputNames = new List<string>();

        public readonly List<Owner> PreviousInputProperties = new List<Owner>();

        #endregion Fields

        #region Events

        /// <summary>Raised when the project properties are replaced.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Properties

        /// <summary>Whether the controller has ISD chains: its HasIsd property, or else its being the ISD model.</summary>
        public bool HasIsd
        {
            get
            {
                var hasIsd = _Modules[0].Properties.Find<Property.Boolean>(PropertyType.HasIsd);
                return hasIsd != null ? hasIsd.Value : _Modules[0].ModuleType == CALVAVO.Device.ModuleType.SC26_2ISDd;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gives the element the edited properties. The element keeps its own nodes, and with them
        /// its connections, taking the edited nodes' settings; connections of a node the edit
        /// hid or left out go.
        /// </summary>
        public void UpdateElementProperties(Element.Base element, Owner newProperties)
        {
            Owner old = element.Properties;
            if (old == newProperties)
            {
                return;
            }
            Node[] oldNodes = old.OfType<Node>().ToArray();
            foreach (Node node in newProperties.OfType<Node>().ToArray())
            {
                Node kept = oldNodes.FirstOrDefault(n => n.Type == node.Type && n.GetType() == node.GetType());
                if (kept != null)
                {
                    kept.TakeSettings(node);
                    newProperties.Add(kept);
                }
            }
            Func<Node, bool> lost = n => oldNodes.Contains(n) && (!newProperties.Contains(n) || n.Visibility == NodeVisibility.Hidden);
            foreach (Connection connection in _FunctionalConnections.Where(c => lost(c.Output) || lost(c.Input)).ToArray())
            {
                _FunctionalConnections.Remove(connection);
            }
            element.Properties = newProperties;
            KeepIsdChainsInStep(element, old);
        }

        /// <summary>
        /// Takes the edited project settings. The controller becomes the member of its family with
        /// the display, Ethernet and ISD chosen (ISD: the ISD model), its Ethernet turned on or off
        /// with it; its terminals, the modules, the elements and the other network settings stay.
        /// </summary>
        public void UpdateProjectProperties(Owner newProperties)
        {
            ProjectProperties = newProperties;
            Func<PropertyType, bool> chosen = type => newProperties.Find<Property.Boolean>(type).Value;
            Module controller = _Modules[0];
            ModuleDescriptor member = ModuleDescriptor.All.FirstOrDefault(d => d.IsController && d.MasterId == _MasterId && d.HasIsd == chosen(PropertyType.HasIsd)
                && (d.HasIsd || (d.HasDisplay == chosen(PropertyType.DisplaySupport) && d.HasEthernet == chosen(PropertyType.HasEthernet))));
            if (member != null && member != controller.Descriptor)
            {
                if (member.HasEthernet != controller.Descriptor.HasEthernet)
                {
                    EthernetProperties.EthernetSettings.EthernetEnabled = member.HasEthernet;
                    FeatureIDRecalculate();
                }
                controller.Properties.Add(member.CreateDefaultProperties().ModuleType);
                // Put back in its place, the controller tells those who follow the modules of its change.
                _Modules[0] = controller;
            }
            ShowControllerFeatures();
            OnPropertyChanged("ProjectProperties");
        }

        /// <summary>The project settings hold the display, Ethernet, ISD and expansion of the controller.</summary>
        private void ShowControllerFeatures()
        {
            ModuleDescriptor controller = _Modules[0].Descriptor;
            ProjectProperties.Add(new Property.Booleans.HasDisplay(controller.HasDisplay));
            ProjectProperties.Add(new Property.Booleans.HasEthernet(controller.HasEthernet));
            ProjectProperties.Add(new Property.Booleans.HasIsd(controller.HasIsd));
            ProjectProperties.Add(new Property.Booleans.IsExpandable(controller.IsExpandable));
        }

        /// <summary>The numbers a virtual status output can take: each is available unless another output has it.</summary>
        public IEnumerable<Result<int>> QueryAvailableVirtualStatusNumbers(Element.Base owner)
        {
            var taken = new HashSet<int>(_VirtualStatusOutputs.Where(v => v != owner).Select(v => v.Properties.VirtualStatusOutputNumber.Value));
            return Enumerable.Range(0, Constants.MAXIMUM_VIRTUAL_STATUS_OUTPUTS).Select(n => new Result<int>(n) { IsAvailable = !taken.Contains(n) });
        }

        /// <summary>Puts the inputs in the order of their module and first terminal.</summary>
        public void RearrangePhysicalInputs()
        {
            List<Input> ordered = _Inputs
                .OrderBy(i => i.Properties.Module != null && i.Properties.Module.Value != null ? i.Properties.Module.Value.SlotNumber : 0)
                .ThenBy(i => i.TerminalUser.Terminals.Select(t => t.Number).DefaultIfEmpty(int.MaxValue).Min())
                .ToList();
            for (int index = 0; index < ordered.Count; index++)
            {
                _Inputs.Move(_Inputs.IndexOf(ordered[index]), index);
            }
        }

        /// <summary>
        /// A new name for a block whose input class changes: the first free one of its prefix, with
        /// "D" added for a discrepant block.
        /// </summary>
        public string ChangeBlockNameLogicType(string prefix, bool discrepant)
        {
            return NextFreeName(discrepant ? prefix + "D" : prefix);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Each module knows the project it is in.</summary>
        private void WatchModules()
        {
            _Modules.CollectionChanged += (s, e) =>
            {
                foreach (Module module in e.OldItems ?? new Module[0])
                {
                    module.Project = null;
                }
                foreach (Module module in _Modules)
                {
                    module.Project = this;
                }
            };
            foreach (Module module in _Modules)
            {
                module.Project = this;
            }
        }

        #endregion Methods

        #region Safety outputs

        /// <summary>A dual-channel (TwoC) safety output that may be single-channel can be split in two.</summary>
        public bool IsSafetyOutputSplittable(SafetyOutput output)
        {
            Circuit circuit = output != null ? output.Properties.Circuit : null;
            return circuit != null && circuit.Value == CircuitType.TwoC && circuit.Choices.Contains(CircuitType.OneC);
        }

        /// <summary>A single-channel output whose pair is single-channel too can be joined with it.</summary>
        public bool IsSafetyOutputJoinable(SafetyOutput output)
        {
            return Partner(output) != null;
        }

        /// <summary>
        /// The output becomes single-channel and a second single-channel output, its pair, is added
        /// right after it on the same module.
        /// </summary>
        public void SplitSafetyOutput(SafetyOutput output)
        {
            if (!IsSafetyOutputSplittable(output))
            {
                throw new InvalidOperationException(output.FullName + " cannot be split");
            }
            Owner edited = output.Properties.CreateCopy();
            edited.Circuit.Value = CircuitType.OneC;
            UpdateElementProperties(output, edited);
            Owner pair = CreateDefaultSafetyOutputProperties(output.ParentModule, NextFreeName("SO"));
            pair.Circuit.Value = CircuitType.OneC;
            _SafetyOutputs.Insert(_SafetyOutputs.IndexOf(output) + 1, new SafetyOutput(output.ParentModule, pair));
        }

        /// <summary>The first of the pair becomes dual-channel again; the second goes, with its connections.</summary>
        public void JoinSafetyOutput(SafetyOutput output)
        {
            SafetyOutput partner = Partner(output);
            if (partner == null)
            {
                throw new InvalidOperationException(output.FullName + " cannot be joined");
            }
            SafetyOutput first = _SafetyOutputs.IndexOf(output) < _SafetyOutputs.IndexOf(partner) ? output : partner;
            SafetyOutput second = first == output ? partner : output;
            DeleteConnections(second);
            _SafetyOutputs.Remove(second);
            Owner edited = first.Properties.CreateCopy();
            edited.Circuit.Value = CircuitType.TwoC;
            UpdateElementProperties(first, edited);
        }

        /// <summary>
        /// The other half of a split output: a module's single-channel outputs pair up two by two
        /// in the order the project holds them, a dual-channel output between ending a pair.
        /// </summary>
        private SafetyOutput Partner(SafetyOutput output)
        {
            if (output == null || output.Properties.Circuit == null || output.Properties.Circuit.Value != CircuitType.OneC)
            {
                return null;
            }
            SafetyOutput pending = null;
            foreach (SafetyOutput other in _SafetyOutputs.Where(o => o.Properties.Module.Value == output.Properties.Module.Value))
            {
                if (other.Properties.Circuit == null || other.Properties.Circuit.Value != CircuitType.OneC)
                {
                    pending = null;
                }
                else if (pending == null)
                {
                    pending = other;
                }
                else
                {
                    if (other == output || pending == output)
                    {
                        return other == output ? pending : other;
                    }
                    pending = null;
                }
            }
            return null;
        }

        #endregion Safety outputs

        #region Press control

        /// <summary>Adds a mode selection block wired to the press control's mode input; false when there is no room.</summary>
        public bool AddModeFunctionBlock(Element.Base pressControl)
        {
            return AddPressBlock(pressControl, PropertyType.InputNodePressControlMode, (owner) => new Block(CategoryType.FunctionBlock, ElementType.ModeSelection, owner),
                "MODE", PropertyType.InputNodeModeRun, PropertyType.InputNodeModeInchUp, PropertyType.InputNodeModeInchDown);
        }

        /// <summary>The mode block wired to the press control named.</summary>
        public Block FindModeFunctionBlock(TextString pressControlName)
        {
            return PressBlock(FindPressControl(pressControlName), PropertyType.InputNodePressControlMode);
        }

        public void DeleteModeFunctionBlock(Element.Base pressControl)
        {
            DeletePressBlock(pressControl, PropertyType.InputNodePressControlMode);
        }

        /// <summary>Adds a press control inputs block wired to the press control's inputs input; false when there is no room.</summary>
        public bool AddPressControlInputsFunctionBlock(Element.Base pressControl)
        {
            return AddPressBlock(pressControl, PropertyType.InputNodePressControlInputs, (owner) => new PressControlInputsWithSQS(CategoryType.FunctionBlock, ElementType.PrsCtrl, owner),
                "PCI", PropertyType.InputNodePressControlTOS, PropertyType.InputNodePressControlBOS, PropertyType.InputNodePressControlPIP,
                PropertyType.InputNodePressControlSQS, PropertyType.InputNodePressControlMutableSafety, PropertyType.InputNodePressControlFootPedal,
                PropertyType.InputNodePressControlPressure, PropertyType.InputNodePressControlMuteSensor);
        }

        /// <summary>The inputs block wired to the press control named.</summary>
        public Block FindPressControlInputsFunctionBlock(TextString pressControlName)
        {
            return PressBlock(FindPressControl(pressControlName), PropertyType.InputNodePressControlInputs);
        }

        public void DeletePressControlInputsFunctionBlock(Element.Base pressControl)
        {
            DeletePressBlock(pressControl, PropertyType.InputNodePressControlInputs);
        }

        /// <summary>Removes the connections from the high and low outputs.</summary>
        public void DeleteOutNodeHighLowConnections(Owner owner)
        {
            RemoveConnections(c => c.Output == owner.OutputNodeHigh || c.Output == owner.OutputNodeLow);
        }

        /// <summary>Removes the connections into the SQS input that come from a single-channel input.</summary>
        public void DeleteSQSConnectionIfSingleChannel(Owner owner)
        {
            RemoveConnections(c => c.Input == owner.InputNodePressControlSQS && c.Output.Owner != null
                && c.Output.Owner.Circuit != null && c.Output.Owner.Circuit.CircuitValue.IsSingleChannel);
        }

        /// <summary>
        /// Removes the connections of the single-signal initiation (GO, the foot pedal) into the
        /// press control and its inputs block.
        /// </summary>
        public void DeleteGOInitiationConnection(Owner owner)
        {
            var pressControl = owner.Parent as PressControl;
            Block inputs = pressControl != null ? pressControl.PressInputsFunctionBlock : null;
            RemoveConnections(c => c.Input.Type == PropertyType.InputNodePressControlFootPedal
                && (c.Input.Owner == owner || (inputs != null && c.Input.Owner == inputs.Properties)));
        }

        private PressControl FindPressControl(TextString name)
        {
            return _FunctionBlocks.OfType<PressControl>().FirstOrDefault(p => p.Properties.Name.Value == name.Value);
        }

        private static Block PressBlock(Element.Base pressControl, PropertyType node)
        {
            InputNode input = pressControl != null ? pressControl.Properties.Find<InputNode>(node) : null;
            return input == null ? null : input.Sources.Select(s => s.Node.Owner.Parent).OfType<Block>().FirstOrDefault();
        }

        private bool AddPressBlock(Element.Base pressControl, PropertyType node, Func<Owner, Block> create, string prefix, params PropertyType[] inputNodes)
        {
            InputNode target = pressControl.Properties.Find<InputNode>(node);
            PageLocation place = pressControl.Properties.MasterLocation.Value;
            int row = 0;
            int column = Enumerable.Range(1, Constants.FUNCTIONAL_DIAGRAM_COLUMNS - 2)
                .FirstOrDefault(c => place.Page.GetNextAvailableRow(c, Block.GRID_ROW_HEIGHT, ref row));
            if (target == null || PressBlock(pressControl, node) != null || TotalRemainingFunctionBlocks <= 0 || column == 0)
            {
                return false;
            }
            var properties = new List<Property.Base> { new TextString(PropertyType.Name, NextFreeName(prefix), prefix), new Location(new PageLocation(place.Page, row, column)) };
            properties.AddRange(inputNodes.Select(t => InputNode.Create(t)));
            properties.Add(OutputNode.Create(PropertyType.OutputNodePrimary));
            Block block = create(new Owner(properties));
            _FunctionBlocks.Add(block);
            _FunctionalConnections.Add(new Connection(block.Properties.OutputNodePrimary, target));
            return true;
        }

        private void DeletePressBlock(Element.Base pressControl, PropertyType node)
        {
            Block block = PressBlock(pressControl, node);
            if (block != null)
            {
                DeleteFunctionalBlock(block);
            }
        }

        private void RemoveConnections(Func<Connection, bool> which)
        {
            foreach (Connection connection in _FunctionalConnections.Where(which).ToArray())
            {
                _FunctionalConnections.Remove(connection);
            }
        }

        #endregion Press control
    }
}
