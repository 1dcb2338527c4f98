/*
 * Serializes a project into the XML the reader rebuilds it from, as one XDocument built in memory
 * and saved as indented UTF-8 without a byte order mark. Elements are listed once, in
 * project.Elements order, and positions in that list are written as the From and To of each
 * connection. WriteProperty writes each property as a Property node with its Type and Kind, plus
 * the attributes the reader's matching Kind case expects. Properties without a case of their own
 * fall back to their Value and Choices, found by reflection.
 */
namespace CALVAVO.Model.Services
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using CALVAVO.Model.Element;
    using CALVAVO.Model.Interfaces;
    using CALVAVO.Model.Property;
    using CALVAVO.Model.Property.Enumerations;
    using CALVAVO.Model.Property.ProjectObjects;
    using CALVAVO.Model.Terminals;

    #endregion

    /// <summary>
    /// Writes a project as the .xsc XML: project and network properties, modules, pages, elements
    /// with their properties and terminals, functional connections and the ISD chains.
    /// XMLConfigurationReader reads it back.
    /// </summary>
    public class XMLConfigurationWriter : IXMLConfigurationWriter
    {
        #region Methods

        public MemoryStream WriteToStream(Project project)
        {
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }

            // The list fixes each element's position: Element nodes are written in this order, and
            // connections refer to elements by these indexes, which the reader uses to index its
            // own list.
            List<Element.Base> elements = project.Elements.ToList();
            // The reader checks MasterId against the project it builds from the controller module.
            // Each module carries its Slot, each page only its Number, and each connection the
            // node types at both ends plus the input's source settings.
            var root = new XElement("Project",
                new XAttribute("MasterId", project.MasterId),
                new XAttribute("AutoConfig", project.AutoConfig),
                // The switches the project properties share with the network properties are written once, with the latter.
                WriteOwner("ProjectProperties", project.ProjectProperties.Except(project.EthernetProperties)),
                WriteOwner("EthernetProperties", project.EthernetProperties),
                new XElement("Modules", project.Modules.Select(m => WriteOwner("Module", m.Properties, new XAttribute("Slot", m.SlotNumber)))),
                new XElement("Pages", project.FunctionalPages.Select(p => new XElement("Page", new XAttribute("Number", p.Number)))),
                new XElement("Elements", elements.Select(WriteElement)),
                new XElement("Connections", project.FunctionalConnections.Select(c => new XElement("Connection",
                    new XAttribute("From", elements.IndexOf(c.Output.Owner.Parent)),
                    new XAttribute("FromNode", c.Output.Type),
                    new XAttribute("To", elements.IndexOf(c.Input.Owner.Parent)),
                    new XAttribute("ToNode", c.Input.Type),
                    SourceSettings(c)))),
                WriteChains("IsdChains", project.ISDInputsArr),
                WriteChains("IsdChainsAuto", project.ISDInputsArrAuto),
                new XElement("IsdDeviceNames", project.ISDDeviceNames.Select(n => new XElement("Name", n))));

            var stream = new MemoryStream();
            // The XmlWriter must be disposed before the bytes are taken, so that all of its
            // buffered output has reached the stream.
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
            {
                new XDocument(root).Save(writer);
            }
            // A new MemoryStream over the finished bytes starts at position 0, so the caller can
            // read it without rewinding.
            return new MemoryStream(stream.ToArray());
        }

        private static XElement WriteElement(Element.Base element)
        {
            // Class is the runtime type name, which the reader matches against its fixed cases or
            // against a Block subclass of that name; Category and Type are written as enum names.
            var node = WriteOwner("Element", element.Properties,
                new XAttribute("Class", element.GetType().Name),
                new XAttribute("Category", element.Category),
                new XAttribute("Type", element.Type));
            var user = element as IUser;
            if (user != null)
            {
                // Only IUser elements carry Terminal nodes, each naming its module's slot and the
                // terminal's number, the pair the reader looks a terminal up by.
                node.Add(user.TerminalUser.Terminals.Select(t => new XElement("Terminal",
                    new XAttribute("Slot", t.Module.SlotNumber), new XAttribute("Number", t.Number))));
            }
            return node;
        }

        private static XElement WriteChains(string name, List<ISDInput>[] chains)
        {
            // Each list becomes one Chain in array order, with its devices in list order, since
            // the reader pairs chains with its lists by position.
            return new XElement(name, chains.Select(chain => new XElement("Chain",
                chain.Select(d => new XElement("Device", new XAttribute("Name", d.NodeName), new XAttribute("Type", d.NodeType))))));
        }

        private static XElement WriteOwner(string name, IEnumerable<Property.Base> owner, params object[] content)
        {
            // The extra content, such as the Slot attribute, comes before the Property children.
            return new XElement(name, content, owner.Select(WriteProperty));
        }

        private static XElement WriteProperty(Property.Base property)
        {
            // A node is written by its base kind; its Type tells the reader which node kind it is.
            string kind = property is InputNode ? "InputNode" : property is OutputNode ? "OutputNode" : property.GetType().Name;
            var node = new XElement("Property", new XAttribute("Type", property.Type), new XAttribute("Kind", kind));

            var delay = property as Delay;
            var ethernet = property as EthernetSettings;
            var modbus = property as ModbusSettings;
            var eip = property as EIPPCCCSettings;
            var timeout = property as NetworkTimeout;
            var location = property as Location;
            var module = property as ModuleReference;
            var text = property as TextString;
            var integer = property as Integer;
            var inputNode = property as InputNode;
            var outputNode = property as OutputNode;
            var time = property as TimeLimit;
            var loop = property as ClosedLoopOutputs;
            var selector = property as Property.Selections.InputSelector;
            // The casts are tested in this order and only the first match is written, so a
            // property that fits several of these kinds is written as the first one.
            if (delay != null)
            {
                // Value is the DelayType name; the limits and the delay time are whole
                // milliseconds.
                node.Add(new XAttribute("Value", delay.Value), Milliseconds("Lower", delay.LowerLimit),
                    Milliseconds("Upper", delay.UpperLimit), Milliseconds("Time", delay.DelayValue));
            }
            else if (ethernet != null)
            {
                node.Add(new XAttribute("IPAddress", ethernet.IPAddress.Text), new XAttribute("SubnetMask", ethernet.SubnetMask.Text),
                    new XAttribute("GatewayAddress", ethernet.GatewayAddress.Text), new XAttribute("EthernetEnabled", ethernet.EthernetEnabled),
                    new XAttribute("LinkOption", ethernet.LinkOption), new XAttribute("QuickSetIPFlag", ethernet.QuickSetIPFlag),
                    new XAttribute("CveEnabled", ethernet.CveEnabled), new XAttribute("LveEnabled", ethernet.LveEnabled),
                    new XAttribute("ControllerName", ethernet.ControllerName));
            }
            else if (modbus != null)
            {
                node.Add(new XAttribute("SwapCharacterBytes", modbus.SwapCharacterBytes), new XAttribute("NumericalFormat32Bit", modbus.NumericalFormat32Bit));
            }
            else if (eip != null)
            {
                node.Add(new XAttribute("SwapCharacterBytes", eip.SwapCharacterBytes), new XAttribute("NumericalFormat32Bit", eip.NumericalFormat32Bit),
                    new XAttribute("StringLengthType", eip.StringLengthType));
            }
            else if (timeout != null)
            {
                node.Add(new XAttribute("Enabled", timeout.Enabled), Milliseconds("Value", timeout.Value));
            }
            else if (location != null)
            {
                // A location refers to its page by number, which the reader resolves once all
                // pages are registered.
                node.Add(new XAttribute("Page", location.Value.Page.Number), new XAttribute("Row", location.Value.Row), new XAttribute("Column", location.Value.Column));
            }
            else if (module != null)
            {
                // A module reference keeps only the slot number, which the reader resolves to the
                // module in that slot.
                node.Add(new XAttribute("Slot", module.Value.SlotNumber));
            }
            else if (text != null)
            {
                // The text itself becomes the element content and the default prefix an attribute.
                node.Add(new XAttribute("Prefix", text.DefaultPrefix), text.Value);
            }
            else if (integer != null)
            {
                node.Add(new XAttribute("Minimum", integer.Minimum), new XAttribute("Maximum", integer.Maximum), new XAttribute("Value", integer.Value));
            }
            else if (inputNode != null)
            {
                node.Add(new XAttribute("MaximumConnections", inputNode.MaximumConnections), new XAttribute("MinimumConnections", inputNode.MinimumConnections),
                    new XAttribute("EnabledSources", inputNode.EnabledSourcesCount), new XAttribute("IsMutable", inputNode.IsMutable),
                    new XAttribute("Visibility", inputNode.Visibility));
            }
            else if (outputNode != null)
            {
                node.Add(new XAttribute("IsInvertible", outputNode.IsInvertible), new XAttribute("IsInverted", outputNode.IsInverted),
                    new XAttribute("Visibility", outputNode.Visibility));
            }
            else if (time != null)
            {
                node.Add(Milliseconds("Value", time.Value), Milliseconds("Minimum", time.Minimum), Milliseconds("Maximum", time.Maximum),
                    Milliseconds("Increment", time.Increment), new XAttribute("Visible", time.Visible));
            }
            else if (selector != null)
            {
                // The element sent is named by its full name; the reader finds it once all are read.
                node.Add(new XAttribute("Value", selector.Value != null ? selector.Value.FullName : string.Empty));
            }
            else if (loop != null)
            {
                // Each AVM input name becomes one Output child, in order.
                node.Add(new XAttribute("HasSQSNodes", loop.HasSQSNodes), loop.AVMInputNames.Select(n => new XElement("Output", new XAttribute("AVMInput", n))));
            }
            else if (!(property is Node))
            {
                // Booleans, the action code and choice lists hold one plain value.
                object value = property.GetType().GetProperty("Value").GetValue(property, null);
                // Written with the invariant culture, so enum values come out as names and
                // Booleans as True or False, which the reader parses back.
                node.Add(new XAttribute("Value", Convert.ToString(value, CultureInfo.InvariantCulture)));
                var choices = property.GetType().GetProperty("Choices");
                if (choices != null)
                {
                    // The choices are joined with commas in list order, matching the reader's
                    // split.
                    node.Add(new XAttribute("Choices", string.Join(",", ((System.Collections.IEnumerable)choices.GetValue(property, null)).Cast<object>())));
                }
            }
            return node;
        }

        /// <summary>How the input node reads the connection's signal: inverted, muted, its monitoring time.</summary>
        private static XAttribute[] SourceSettings(Functional.Connection connection)
        {
            // The settings are those of the input's source entry that points at this connection's
            // output; First throws if there is none.
            InputNode.Source source = connection.Input.Sources.First(s => s.Node == connection.Output);
            // Polarity is written as its enum name, which the reader tests against NormallyOpen.
            return new[] { new XAttribute("Polarity", source.Polarity), new XAttribute("Muted", source.IsMuted), Milliseconds("MonitoringLimit", source.MonitoringLimit.Value) };
        }

        private static XAttribute Milliseconds(string name, TimeSpan time)
        {
            // The cast truncates any fraction toward zero, so 1500.7 ms is written as 1500.
            return new XAttribute(name, ((long)time.TotalMilliseconds).ToString(CultureInfo.InvariantCulture));
        }

        #endregion Methods
    }
}
