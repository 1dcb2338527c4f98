namespace CALVAVO.Model
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CALVAVO.Model.Element;
    using CALVAVO.Model.Functional;
    using CALVAVO.Model.Property;
    using InputSelector = CALVAVO.Model.Property.Selections.InputSelector;
    using CALVAVO.Model.Property.Selections.ProfinetLocation;
    using CALVAVO.Model.Query;
    using CALVAVO.Model.Terminals;

    #endregion

    /// <summary>
    /// The project's equipment: expansion modules, the inputs wired to their terminals and the
    /// virtual status outputs.
    /// </summary>
    public partial class Project
    {
        #region Modules

        /// <summary>
        /// The expansion modules of the controller's family, each available while the project is
        /// not full.
        /// </summary>
        public IEnumerable<Result<ModuleDescriptor>> QueryAddableModules()
        {
            bool available = !IsFull && _Modules.Count < Constants.MAXIMUM_MODULES;
            return ModuleDescriptor.All.Where(d => !d.IsController && d.MasterId == _MasterId)
                .Select(d => new Result<ModuleDescriptor>(d) { IsAvailable = available });
        }

        /// <summary>
        /// Adds a module of the kind in the next slot, with its default properties and safety
        /// outputs; the project is full once it holds MAXIMUM_MODULES.
        /// </summary>
        public Module AddNewEquipmentModule(ModuleDescriptor descriptor)
        {
            var module = new Module(_Modules.Count, descriptor.CreateDefaultProperties());
            _Modules.Add(module);
            AddDefaultSafetyOutputs(module);
            IsFull = _Modules.Count >= Constants.MAXIMUM_MODULES;
            return module;
        }

        /// <summary>The safety outputs of the module's kind, SO1 on, with their default properties.</summary>
        private void AddDefaultSafetyOutputs(Module module)
        {
            for (int index = 1; index <= module.Descriptor.SafetyOutputs; index++)
            {
                _SafetyOutputs.Add(new SafetyOutput(module, CreateDefaultSafetyOutputProperties(module, "SO" + index)));
            }
        }

        #endregion Modules

        #region Inputs

        /// <summary>
        /// The kinds of input, each available when the module has terminals enough for one of its
        /// circuits (LacksTerminals otherwise); ISD devices on the controller of a project with ISD.
        /// </summary>
        public IEnumerable<Result<PhysicalElementDescriptor>> QueryAddablePhysicalElements(Module module)
        {
            int free = FreeTerminals(module).Count();
            return PhysicalElementDescriptor.All.Where(d => d.ElementType != ElementType.ISD || (HasIsd && module == _Modules[0])).Select(d => new Result<PhysicalElementDescriptor>(d)
            {
                IsAvailable = free >= d.FewestTerminals,
                LacksTerminals = free < d.FewestTerminals
            });
        }

        /// <summary>
        /// The properties a new input of the kind on the module starts with: the first free name
        /// of its prefix, the first of its circuits that the free terminals fit (wired to the
        /// first of them), its output node, and the first free row of the first column on the pages.
        /// An ISD device takes the first chain with room in place of a circuit (no terminals). Any
        /// other safety input has its start-up test and debounce times as well, and with more than
        /// one channel its simultaneity.
        /// </summary>
        public Owner CreateDefaultElementProperties(Module module, PhysicalElementDescriptor descriptor)
        {
            bool isd = descriptor.ElementType == ElementType.ISD;
            int free = FreeTerminals(module).Count();
            CircuitType circuit = descriptor.Circuits.Where(c => PhysicalElementDescriptor.TerminalCount(c) <= free).DefaultIfEmpty(descriptor.Circuits.FirstOrDefault()).First();
            int row = 0;
            Page page = _FunctionalPages.FirstOrDefault(p => { row = 0; return p.GetNextAvailableRow(0, 1, ref row); }) ?? _FunctionalPages[0];
            var properties = new Owner(
                new TextString(PropertyType.Name, NextFreeName(descriptor.NamePrefix), descriptor.NamePrefix),
                new ModuleReference(module),
                isd ? (Property.Base)new Integer(PropertyType.ISDChannel, Enumerable.Range(0, ISD_CHAINS).FirstOrDefault(c => !IsIsdChainFull(c, null)), 0, ISD_CHAINS - 1)
                    : new Circuit(descriptor.Circuits, circuit, FreeTerminals(module).Take(PhysicalElementDescriptor.TerminalCount(circuit))),
                new OutputNodePrimary(),
                new Location(new PageLocation(page, row, 0)));
            if (descriptor.IsSafety && !isd)
            {
                properties.Add(new Property.Boolean(PropertyType.EnableStartupTest, false));
                foreach (PropertyType type in new[] { PropertyType.DebounceTimeClosedOpen, PropertyType.DebounceTimeOpenClosed })
                {
                    properties.Add(new TimeLimit(type, Constants.DEBOUNCE_TIME, Constants.DEBOUNCE_TIME_MINIMUM, Constants.DEBOUNCE_TIME_MAXIMUM, Constants.DEBOUNCE_TIME_INCREMENT));
                }
                if (!new CircuitDescriptor(circuit).IsSingleChannel)
                {
                    properties.Add(Choice(PropertyType.Simultaneity, SimultaneityType.CONCURRENT));
                }
            }
            return properties;
        }

        /// <summary>
        /// Adds an input of the kind with the given properties. A circuit wired to fewer or more
        /// terminals than it takes is wired to the first free ones of the module instead; refused
        /// (InvalidOperationException) when too few are free. An ISD device takes none: it joins its chain.
        /// </summary>
        public Input AddNewEquipmentElement(PhysicalElementDescriptor descriptor, Owner properties)
        {
            Module module = properties.Module.Value;
            Circuit circuit = properties.Circuit;
            int count = circuit != null ? circuit.CircuitValue.TerminalCount : 0;
            if (circuit != null && circuit.TerminalsValue.Count != count)
            {
                Terminal[] terminals = FreeTerminals(module).Take(count).ToArray();
                if (terminals.Length < count)
                {
                    throw new InvalidOperationException("Too few free terminals on M" + module.SlotNumber);
                }
                circuit.SetTerminals(terminals);
            }
            var input = new Input(descriptor.ElementType, module, properties);
            _Inputs.Add(input);
            KeepIsdChainsInStep(input, null);
            return input;
        }

        /// <summary>Removes an input or status output together with its connections; its terminals are free again.</summary>
        public void DeleteEquipmentElement(Element.Base element)
        {
            DeleteConnections(element);
            if (!_Inputs.Remove(element as Input))
            {
                _StatusOutputs.Remove(element as StatusOutput);
            }
            KeepIsdChainsInStep(element, element.Properties);
        }

        /// <summary>The module's terminals that can serve one more element, in number order.</summary>
        private static IEnumerable<Terminal> FreeTerminals(Module module)
        {
            return module.Terminals.Where(t => !t.TerminalFull);
        }

        private void DeleteConnections(Element.Base element)
        {
            foreach (Connection connection in _FunctionalConnections.Where(c => c.Output.Owner == element.Properties || c.Input.Owner == element.Properties).ToArray())
            {
                _FunctionalConnections.Remove(connection);
            }
        }

        #endregion Inputs

        #region Virtual status outputs

        /// <summary>
        /// The properties a new virtual status output starts with: the first free name and number,
        /// the element whose state it sends (null: none yet) and its place in the Profinet map
        /// (null: none).
        /// </summary>
        public Owner CreateDefaultVirtualStatusOutputProperties(Element.Base selected, ProfinetLocationValue location)
        {
            return new Owner(
                new TextString(PropertyType.Name, NextFreeName("VSO"), "VSO"),
                new VirtualStatusOutputNumber(QueryAvailableVirtualStatusNumbers(null).First(r => r.IsAvailable).Value),
                new InputSelector(selected),
                new ProfinetLocationSelection(location));
        }

        public VirtualStatusOutput AddNewVirtualStatusOutput(Owner properties)
        {
            var output = new VirtualStatusOutput(ElementType.UserOutput, properties);
            _VirtualStatusOutputs.Add(output);
            FeatureIDRecalculate();
            return output;
        }

        public void DeleteVirtualStatusOutput(VirtualStatusOutput output)
        {
            DeleteConnections(output);
            _VirtualStatusOutputs.Remove(output);
            FeatureIDRecalculate();
        }

        #endregion Virtual status outputs
    }
}
