/*
 * Builds test projects from the model's own descriptors and defaults, then adds inputs and
 * connections by writing to the project's lists directly.
 */
using System;
using CALVAVO.Device;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.Model.Functional;
using CALVAVO.Model.Property;
using CALVAVO.Model.Property.Enumerations;
using ModuleDescriptor = CALVAVO.Model.ModuleDescriptor;

namespace CALVAVO.Tests.Model
{
    /// <summary>Builds projects the way the program does: the model's own defaults, then parts added.</summary>
    internal static class ProjectFactory
    {
        public static Project NewProject(ModuleType controller)
        {
            ModuleDescriptor descriptor = ModuleDescriptor.Lookup(controller);
            // The master id comes from the same descriptor as the controller properties, so the
            // two always agree.
            return new Project(Project.DefaultProjectProperties, descriptor.CreateDefaultProperties(), Project.DefaultEthernetProperties, true, descriptor.MasterId);
        }

        public static Input AddInput(Project project, Module module, string name, params int[] terminals)
        {
            var input = new Input(ElementType.EStop, module, new Owner(
                new TextString(PropertyType.Name, name, "I"),
                new ModuleReference(module),
                new Circuit(new[] { CircuitType.TwoNc, CircuitType.OneC }, CircuitType.TwoNc),
                new OutputNode(),
                new Location(new PageLocation(project.FunctionalPages[0], 4, 1))));
            // Terminal numbers are 1-based: 1 and 2 pick module.Terminals[0] and [1]. A 0, or a
            // number past the module's terminals, fails on indexing.
            foreach (int number in terminals)
            {
                input.TerminalUser.Terminals.Add(module.Terminals[number - 1]);
            }
            // Names are not checked, so a duplicate name is added and then shows up as a build
            // error.
            project.Inputs.Add(input);
            return input;
        }

        public static void Connect(Project project, CALVAVO.Model.Element.Base from, CALVAVO.Model.Element.Base to)
        {
            // Joins the primary output node of from to the primary input node of to.
            project.FunctionalConnections.Add(new Connection(from.Properties.OutputNodePrimary, to.Properties.InputNodePrimary));
        }
    }
}
