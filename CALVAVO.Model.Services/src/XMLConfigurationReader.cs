/*
 * Rebuilds a Project from the XML the writer produces, in a fixed order because later parts refer
 * to earlier ones by number. The controller module (slot 0) is read first and handed, with the
 * project and network properties, to a construct function that makes the project. The project's
 * own first module and first page are then registered, followed by the other modules, pages,
 * elements, connections and ISD chains. The pages and modules dictionaries are reached through two
 * lookup functions passed down to ReadProperty, which resolve Location, ModuleReference and Module
 * properties. Element positions in the file serve as indexes for InputSelector values and
 * connections.
 */
namespace CALVAVO.Model.Services
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using CALVAVO.Device;
    using ModuleDescriptor = CALVAVO.Model.ModuleDescriptor;
    using CALVAVO.Model.Element;
    using CALVAVO.Model.Functional;
    using CALVAVO.Model.Property;
    using CALVAVO.Model.Property.Booleans;
    using CALVAVO.Model.Property.Enumerations;
    using CALVAVO.Model.Property.ProjectObjects;
    using CALVAVO.Model.Terminals;
    using CALVAVO.Networking;

    #endregion

    /// <summary>
    /// Reads the .xsc XML that XMLConfigurationWriter writes back into a project. Anything it
    /// cannot read ends in an exception.
    /// </summary>
    public class XMLConfigurationReader
    {
        #region Fields

        /// <summary>The enumeration each choice list holds, by property type.</summary>
        private static readonly Dictionary<PropertyType, Type> _ChoiceTypes = new Dictionary<PropertyType, Type>
        {
            { PropertyType.ModuleType, typeof(ModuleType) },
            { PropertyType.Circuit, typeof(CircuitType) },
            { PropertyType.InputClass, typeof(InputClassType) },
            { PropertyType.MutingMode, typeof(MutingModeType) },
            { PropertyType.OneShotMode, typeof(OneShotType) },
            { PropertyType.ResetOptions, typeof(ManualResetOptionType) },
            { PropertyType.OutputControl, typeof(OutputControlType) },
            { PropertyType.BypassOverrideMode, typeof(BypassOverrideModeType) },
            { PropertyType.Simultaneity, typeof(SimultaneityType) },
            { PropertyType.PowerUpMode, typeof(PowerUpType) },
            { PropertyType.SignalConvention, typeof(SignalConventionType) },
            { PropertyType.FlashingRate, typeof(FlashingRateType) }
        };

        /// <summary>The kinds of Boolean, by property type (each kind has its own).</summary>
        private static readonly Dictionary<PropertyType, Func<bool, Property.Boolean>> _BooleanKinds = new Dictionary<PropertyType, Func<bool, Property.Boolean>>
        {
            { PropertyType.HasAnalogInput, v => new HasAnalogInput(v) },
            { PropertyType.HasIsd, v => new HasIsd(v) },
            { PropertyType.HasEthernet, v => new HasEthernet(v) },
            { PropertyType.DisplaySupport, v => new HasDisplay(v) },
            { PropertyType.IsExpandable, v => new IsExpandable(v) },
            { PropertyType.IsSingleSignalInitiation, v => new IsSingleSignalInitiation(v) },
            { PropertyType.ProfinetEnabled, v => new ProfinetEnabled(v) },
            { PropertyType.EthercatEnabled, v => new EthercatEnabled(v) },
            { PropertyType.Is24VoltageModel, v => new Is24VoltageModel(v) }
        };

        #endregion Fields

        #region Methods

        /// <summary>
        /// Builds a plain Project whose MasterId comes from ModuleDescriptor for the controller's
        /// module type; the overload below then compares it with the file's MasterId.
        /// </summary>
        public Project ReadFromStream(Stream stream)
        {
            return ReadFromStream(stream, (projectProperties, controllerProperties, ethernetProperties, autoCreateSafetyOutputs) =>
                new Project(projectProperties, controllerProperties, ethernetProperties, autoCreateSafetyOutputs,
                    ModuleDescriptor.Lookup(controllerProperties.ModuleType.Value).MasterId));
        }

        /// <summary>Reads the project, having it made by construct (for a project class of the caller's).</summary>
        public Project ReadFromStream(Stream stream, Func<Owner, Owner, Owner, bool, Project> construct)
        {
            // XDocument.Load throws XmlException on malformed XML; a root other than Project is
            // refused here.
            XElement root = XDocument.Load(stream).Root;
            if (root == null || root.Name != "Project")
            {
                throw new FormatException("Not a project file");
            }

            XElement[] moduleNodes = Required(root, "Modules").Elements("Module").ToArray();
            var pages = new Dictionary<int, Page>();
            var modules = new Dictionary<int, Module>();
            // The lookups read the dictionaries when called, not when made; a page number or slot
            // not yet registered then throws KeyNotFoundException.
            Func<int, Page> page = number => pages[number];
            Func<int, Module> module = slot => modules[slot];

            // First throws InvalidOperationException when no Module has Slot 0. The controller's
            // properties are read before the project exists, since construct takes them.
            Owner controllerProperties = ReadOwner(moduleNodes.First(m => Int(m, "Slot") == 0), page, module);
            Project project = construct(ReadOwner(Required(root, "ProjectProperties"), page, module), controllerProperties,
                ReadOwner(Required(root, "EthernetProperties"), page, module), false);
            // The project made by construct must have the MasterId written in the file, so a
            // controller from another family is refused.
            if (project.MasterId != Int(root, "MasterId"))
            {
                throw new FormatException("The controller does not belong to the project's family");
            }
            // The explicit bool conversion throws when the attribute is missing or is not a
            // Boolean.
            project.AutoConfig = (bool)root.Attribute("AutoConfig");
            // Slot 0 is taken from the project, which already holds the controller module at index
            // 0; the file's slot 0 node supplied only its properties.
            modules[0] = project.Modules[0];
            foreach (XElement node in moduleNodes.Where(m => Int(m, "Slot") != 0))
            {
                var added = new Module(Int(node, "Slot"), ReadOwner(node, page, module));
                modules[added.SlotNumber] = added;
                project.Modules.Add(added);
            }

            // Page 1 is the project's existing first page, and the file's Page numbered 1 is
            // skipped so that it is not added twice. All pages are registered before any element,
            // whose Location properties look them up.
            pages[1] = project.FunctionalPages[0];
            foreach (XElement node in Required(root, "Pages").Elements("Page").Where(p => Int(p, "Number") != 1))
            {
                var added = new Page(Int(node, "Number"));
                pages[added.Number] = added;
                project.FunctionalPages.Add(added);
            }

            var elements = new List<Element.Base>();
            // Elements are read in file order, so each one's index in elements equals its position
            // among the Element nodes, the numbers that connections and InputSelector lookups rely
            // on.
            foreach (XElement node in Required(root, "Elements").Elements("Element"))
            {
                elements.Add(ReadElement(project, node, ReadOwner(node, page, module), module));
            }
            // An InputSelector names another element by FullName, and that element may come later
            // in the file, so it is resolved only once all elements exist. The owning element's
            // index is the count of Element siblings before it; for example, the third Element has
            // two before it and is elements[2]. A name that matches no element leaves the selector
            // null.
            foreach (XElement node in Required(root, "Elements").Elements("Element").Elements("Property").Where(p => (string)p.Attribute("Kind") == "InputSelector"))
            {
                elements[node.Parent.ElementsBeforeSelf("Element").Count()].Properties.InputSelector.Value =
                    elements.FirstOrDefault(e => e.FullName == (string)node.Attribute("Value"));
            }

            foreach (XElement node in Required(root, "Connections").Elements("Connection"))
            {
                // From and To are indexes into elements; a value out of range throws
                // ArgumentOutOfRangeException.
                Owner from = elements[Int(node, "From")].Properties, to = elements[Int(node, "To")].Properties;
                // Each end node is found by its PropertyType among that element's properties.
                var connection = new Connection(from.Find<OutputNode>(Parse<PropertyType>(node, "FromNode")), to.Find<InputNode>(Parse<PropertyType>(node, "ToNode")));
                project.FunctionalConnections.Add(connection);
                // The settings belong to the input's source entry for this output, which must
                // exist once the connection is added, or First throws.
                InputNode.Source source = connection.Input.Sources.First(s => s.Node == connection.Output);
                // Any polarity text other than NormallyOpen gives NormallyClosed; Muted and
                // MonitoringLimit are optional and default to false and zero.
                source.Polarity = (string)node.Attribute("Polarity") == "NormallyOpen" ? NodePolarity.NormallyOpen : NodePolarity.NormallyClosed;
                source.IsMuted = (bool?)node.Attribute("Muted") ?? false;
                source.MonitoringLimit.Value = node.Attribute("MonitoringLimit") != null ? Time(node, "MonitoringLimit") : TimeSpan.Zero;
            }

            ReadChains(Required(root, "IsdChains"), project.ISDInputsArr);
            ReadChains(Required(root, "IsdChainsAuto"), project.ISDInputsArrAuto);
            string[] names = Required(root, "IsdDeviceNames").Elements("Name").Select(n => n.Value).ToArray();
            // Names are copied by position up to the shorter of the two lists; extra names are
            // ignored, and entries beyond the file's names keep their values.
            for (int index = 0; index < project.ISDDeviceNames.Count && index < names.Length; index++)
            {
                project.ISDDeviceNames[index] = names[index];
            }
            project.FeatureIDRecalculate();
            return project;
        }

        private static Element.Base ReadElement(Project project, XElement node, Owner properties, Func<int, Module> module)
        {
            var type = Parse<ElementType>(node, "Type");
            // The parent is the module held by the element's Module property, or null when the
            // element has none.
            Module parent = properties.Module != null ? properties.Module.Value : null;
            Element.Base element;
            // Class is the runtime type name the writer stored; an AdjustableValveMonitor is added
            // to the plain inputs.
            switch ((string)node.Attribute("Class"))
            {
                case "Input":
                    project.Inputs.Add((Input)(element = new Input(type, parent, properties)));
                    break;
                case "AdjustableValveMonitor":
                    project.Inputs.Add((Input)(element = new CALVAVO.Model.SafetyInput.AdjustableValveMonitor(type, parent, properties)));
                    break;
                case "SafetyOutput":
                    project.SafetyOutputs.Add((SafetyOutput)(element = new SafetyOutput(parent, properties)));
                    break;
                case "StatusOutput":
                    project.StatusOutputs.Add((StatusOutput)(element = new StatusOutput(type, parent, properties)));
                    break;
                case "VirtualStatusOutput":
                    project.VirtualStatusOutputs.Add((VirtualStatusOutput)(element = new VirtualStatusOutput(type, properties)));
                    break;
                case "VirtualNonSafetyInput":
                    project.VirtualNonSafetyInputs.Add((VirtualNonSafetyInput)(element = new VirtualNonSafetyInput(type, properties)));
                    break;
                default:
                    // Blocks are of the class named, Block or one derived from it.
                    Type blockClass = typeof(Block).Assembly.GetTypes()
                        .FirstOrDefault(t => t.Name == (string)node.Attribute("Class") && typeof(Block).IsAssignableFrom(t));
                    if (blockClass == null)
                    {
                        throw new FormatException("Unknown element class " + (string)node.Attribute("Class"));
                    }
                    // The block class must have a constructor taking CategoryType, ElementType and
                    // Owner in that order, and Category is parsed only for blocks. When several
                    // types share the name, the first one found in the assembly is used.
                    project.FunctionBlocks.Add((Block)(element = (Block)Activator.CreateInstance(blockClass, Parse<CategoryType>(node, "Category"), type, properties)));
                    break;
            }

            var user = element as IUser;
            foreach (XElement terminal in node.Elements("Terminal"))
            {
                // Each Terminal names a module slot and a terminal number; the terminal is looked
                // up on that module, and First throws when it has no terminal with that number.
                user.TerminalUser.Terminals.Add(module(Int(terminal, "Slot")).Terminals.First(t => t.Number == Int(terminal, "Number")));
            }
            return element;
        }

        private static void ReadChains(XElement node, List<ISDInput>[] chains)
        {
            XElement[] chainNodes = node.Elements("Chain").ToArray();
            // The i-th Chain fills the i-th list. Chain nodes or lists beyond the shorter count
            // are left alone, and devices are appended to whatever each list already holds.
            for (int index = 0; index < chains.Length && index < chainNodes.Length; index++)
            {
                chains[index].AddRange(chainNodes[index].Elements("Device")
                    .Select(d => new ISDInput((string)d.Attribute("Name"), Parse<IsdNodeType>(d, "Type"))));
            }
        }

        private static Owner ReadOwner(XElement node, Func<int, Page> page, Func<int, Module> module)
        {
            // Each Property child becomes one property of the owner, in file order.
            return new Owner(node.Elements("Property").Select(p => ReadProperty(p, page, module)));
        }

        private static Property.Base ReadProperty(XElement node, Func<int, Page> page, Func<int, Module> module)
        {
            // Type is the PropertyType and Kind is the class to build; one Kind can serve several
            // types.
            var type = Parse<PropertyType>(node, "Type");
            switch ((string)node.Attribute("Kind"))
            {
                case "Delay":
                    // Lower, Upper and Time are whole milliseconds (see Time), and Value is a
                    // DelayType name.
                    return new Delay(Time(node, "Lower"), Time(node, "Upper"), Parse<DelayType>(node, "Value"), Time(node, "Time"));
                case "EthernetSettings":
                    return new EthernetSettings
                    {
                        IPAddress = Address(node, "IPAddress"),
                        SubnetMask = Address(node, "SubnetMask"),
                        GatewayAddress = Address(node, "GatewayAddress"),
                        EthernetEnabled = (bool)node.Attribute("EthernetEnabled"),
                        LinkOption = Parse<LinkOptionType>(node, "LinkOption"),
                        QuickSetIPFlag = (bool)node.Attribute("QuickSetIPFlag"),
                        CveEnabled = (bool)node.Attribute("CveEnabled"),
                        LveEnabled = (bool)node.Attribute("LveEnabled"),
                        ControllerName = (string)node.Attribute("ControllerName")
                    };
                case "ModbusSettings":
                    return new ModbusSettings
                    {
                        SwapCharacterBytes = (bool)node.Attribute("SwapCharacterBytes"),
                        NumericalFormat32Bit = Parse<NumericalFormat32Bit>(node, "NumericalFormat32Bit")
                    };
                case "EIPPCCCSettings":
                    return new EIPPCCCSettings
                    {
                        SwapCharacterBytes = (bool)node.Attribute("SwapCharacterBytes"),
                        NumericalFormat32Bit = Parse<NumericalFormat32Bit>(node, "NumericalFormat32Bit"),
                        StringLengthType = Parse<StringLengthType>(node, "StringLengthType")
                    };
                case "NetworkTimeout":
                    return new NetworkTimeout((bool)node.Attribute("Enabled"), Time(node, "Value"));
                case "ActuationCode":
                    return new ActuationCode(Int(node, "Value"));
                case "Location":
                    return new Location(new PageLocation(page(Int(node, "Page")), Int(node, "Row"), Int(node, "Column")));
                case "ModuleReference":
                    return new ModuleReference(module(Int(node, "Slot")));
                case "TextString":
                case "Note":
                    // TextString and Note both take the element content as text. The type decides
                    // which is built, so a Note type becomes a Note whatever its Kind, and Prefix
                    // is read only for a TextString.
                    return type == PropertyType.Note ? new Property.TextStrings.Note(node.Value) : new TextString(type, node.Value, (string)node.Attribute("Prefix"));
                case "Integer":
                    return new Integer(type, Int(node, "Value"), Int(node, "Minimum"), Int(node, "Maximum"));
                case "Boolean":
                case "HasAnalogInput":
                case "HasIsd":
                case "HasEthernet":
                case "HasDisplay":
                case "IsExpandable":
                case "IsSingleSignalInitiation":
                case "ProfinetEnabled":
                case "EthercatEnabled":
                case "Is24VoltageModel":
                    Func<bool, Property.Boolean> kind;
                    // A type with its own Boolean class in _BooleanKinds gets that class, and any
                    // other type gets a plain Boolean of that type.
                    return _BooleanKinds.TryGetValue(type, out kind) ? kind((bool)node.Attribute("Value")) : new Property.Boolean(type, (bool)node.Attribute("Value"));
                case "SafetyOutputDelay":
                    return new SafetyOutputDelay(Time(node, "Lower"), Time(node, "Upper"), Parse<DelayType>(node, "Value"), Time(node, "Time"));
                case "SignalConvention":
                    return new SignalConvention(Parse<SignalConventionType>(node, "Value"));
                case "FlashingRate":
                    return new FlashingRate(Parse<FlashingRateType>(node, "Value"));
                case "PowerUpMode":
                    return new PowerUpMode(Parse<PowerUpType>(node, "Value"));
                case "TimeLimit":
                    var time = new TimeLimit(type, Time(node, "Value"), Time(node, "Minimum"), Time(node, "Maximum"), Time(node, "Increment"));
                    time.Visible = (bool)node.Attribute("Visible");
                    return time;
                case "ProjectDate":
                    // Parsed with the invariant culture, so the text reads the same on every
                    // machine.
                    return new ProjectDate(DateTime.Parse((string)node.Attribute("Value"), CultureInfo.InvariantCulture));
                case "PressControlColorConfig":
                    return new PressControlColorConfig(Int(node, "Value"));
                case "ClosedLoopOutputs":
                    return new ClosedLoopOutputs(node.Elements("Output").Select(o => (string)o.Attribute("AVMInput")), (bool)node.Attribute("HasSQSNodes"));
                case "Input":
                    return new Property.Selections.Input(type, (string)node.Attribute("Value"));
                case "FunctionBlock":
                    return new Property.Selections.FunctionBlock(type, (string)node.Attribute("Value"));
                case "PressFunctionBlock":
                    return new Property.Selections.PressFunctionBlock(type, (string)node.Attribute("Value"));
                case "SafetyOutput":
                    return new Property.Selections.SafetyOutput(type, (string)node.Attribute("Value"));
                case "ManualResetInput":
                    return new ManualResetInput(type, (string)node.Attribute("Value"));
                case "MutingBlock":
                    return new MutingBlock(type, (string)node.Attribute("Value"));
                case "BypassBlock":
                    return new BypassBlock(type, (string)node.Attribute("Value"));
                case "Module":
                    return new Property.Selections.Module(module(Int(node, "Slot")));
                case "InputSelector":
                    // The element is found once all are read (ReadFromStream).
                    return new Property.Selections.InputSelector(null);
                case "ProfinetLocationSelection":
                    // The value is two numbers separated by a colon, and the first is stored one
                    // lower, so "3:5" gives ProfinetLocationValue(2, 5). A value that does not
                    // yield exactly two numbers gives no location, and a piece that is not a
                    // number throws.
                    int[] place = ((string)node.Attribute("Value")).Split(':').Where(n => n.Length > 0).Select(int.Parse).ToArray();
                    return new Property.Selections.ProfinetLocation.ProfinetLocationSelection(
                        place.Length == 2 ? new Property.Selections.ProfinetLocation.ProfinetLocationValue(place[0] - 1, place[1]) : null);
                case "VirtualStatusOutputNumber":
                    return new VirtualStatusOutputNumber(Int(node, "Value"));
                case "VirtualResetBitIndex":
                    return new VirtualResetBitIndex(Int(node, "Value"));
                case "VirtualInputBitIndex":
                    return new VirtualInputBitIndex(Int(node, "Value"));
                case "InputNode":
                    // Files written before nodes told their maximum take one signal per node.
                    InputNode inputNode = InputNode.Create(type);
                    inputNode.MaximumConnections = (int?)node.Attribute("MaximumConnections") ?? 1;
                    // Without attributes, the minimum and the enabled sources follow the maximum:
                    // a node with only MaximumConnections="4" gets 4, 4 and 4, and a node with
                    // none of them gets 1, 1 and 1.
                    inputNode.MinimumConnections = (int?)node.Attribute("MinimumConnections") ?? inputNode.MaximumConnections;
                    inputNode.EnabledSourcesCount = (int?)node.Attribute("EnabledSources") ?? inputNode.MaximumConnections;
                    inputNode.IsMutable = (bool?)node.Attribute("IsMutable") ?? false;
                    // Only the text Hidden hides the node; a missing attribute or any other text
                    // leaves it visible.
                    inputNode.Visibility = (string)node.Attribute("Visibility") == "Hidden" ? NodeVisibility.Hidden : NodeVisibility.Visible;
                    return inputNode;
                case "OutputNode":
                    OutputNode outputNode = OutputNode.Create(type);
                    outputNode.IsInvertible = (bool?)node.Attribute("IsInvertible") ?? false;
                    outputNode.IsInverted = (bool?)node.Attribute("IsInverted") ?? false;
                    outputNode.Visibility = (string)node.Attribute("Visibility") == "Hidden" ? NodeVisibility.Hidden : NodeVisibility.Visible;
                    return outputNode;
                default:
                    Type enumType;
                    if (!_ChoiceTypes.TryGetValue(type, out enumType))
                    {
                        throw new FormatException("Unknown property " + type + " of kind " + (string)node.Attribute("Kind"));
                    }
                    // Choices is a comma-separated list of enum names, each parsed into the enum
                    // that _ChoiceTypes gives for the type; a type missing from _ChoiceTypes ends
                    // in the FormatException above.
                    var choices = ((string)node.Attribute("Choices")).Split(',').Select(c => Enum.Parse(enumType, c)).ToArray();
                    // Select yields an object array, which cannot be cast to the enum's array
                    // type, so the values are copied into an array created with that element type.
                    var typedChoices = Array.CreateInstance(enumType, choices.Length);
                    Array.Copy(choices, typedChoices, choices.Length);
                    if (type == PropertyType.Circuit)
                    {
                        // A circuit is of its own kind; files written before it was told it as a choice list.
                        return new Circuit((CircuitType[])typedChoices, Parse<CircuitType>(node, "Value"));
                    }
                    // Every other choice list is a ChoiceList of the enum type, built by
                    // reflection from the property type, the typed choices and the parsed Value.
                    return (Property.Base)Activator.CreateInstance(typeof(ChoiceList<>).MakeGenericType(enumType),
                        type, typedChoices, Enum.Parse(enumType, (string)node.Attribute("Value")));
            }
        }

        private static XElement Required(XElement node, string name)
        {
            // Only the first child with that name is used.
            XElement child = node.Element(name);
            if (child == null)
            {
                throw new FormatException("Missing " + name);
            }
            return child;
        }

        private static int Int(XElement node, string name)
        {
            // Attributes are read with the invariant culture; a missing attribute makes int.Parse
            // throw ArgumentNullException.
            return int.Parse((string)node.Attribute(name), CultureInfo.InvariantCulture);
        }

        private static TimeSpan Time(XElement node, string name)
        {
            // Times are stored as whole milliseconds: "1500" becomes 1.5 seconds.
            return TimeSpan.FromMilliseconds(long.Parse((string)node.Attribute(name), CultureInfo.InvariantCulture));
        }

        private static T Parse<T>(XElement node, string name)
        {
            // Enum.Parse is case-sensitive here and also accepts a numeric string; an unknown name
            // throws ArgumentException.
            return (T)System.Enum.Parse(typeof(T), (string)node.Attribute(name));
        }

        private static IPv4Address Address(XElement node, string name)
        {
            return new IPv4Address { Text = (string)node.Attribute(name) };
        }

        #endregion Methods
    }
}
