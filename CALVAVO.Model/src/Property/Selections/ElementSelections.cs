namespace CALVAVO.Model.Property.Selections
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Linq;
    using CALVAVO.Model.Element;

    #endregion

    /// <summary>
    /// An element chosen among those of the project that the kind allows (Candidates), held by its
    /// full name; empty when none is chosen.
    /// </summary>
    public abstract class ElementSelection : ValueOf<string>
    {
        protected ElementSelection(PropertyType type, string fullName) : base(type, fullName ?? string.Empty)
        {
        }

        /// <summary>The elements of the project this selection may name.</summary>
        public abstract IEnumerable<Base> Candidates(Project project);

        public override Property.Base CreateCopy()
        {
            return (Property.Base)System.Activator.CreateInstance(GetType(), Type, Value);
        }
    }

    /// <summary>An input of the project.</summary>
    public class Input : ElementSelection
    {
        public Input(PropertyType type, string fullName) : base(type, fullName) { }

        public override IEnumerable<Base> Candidates(Project project)
        {
            return project.Inputs;
        }
    }

    /// <summary>A function block of the project.</summary>
    public class FunctionBlock : ElementSelection
    {
        public FunctionBlock(PropertyType type, string fullName) : base(type, fullName) { }

        public override IEnumerable<Base> Candidates(Project project)
        {
            return project.FunctionBlocks;
        }
    }

    /// <summary>A press control block of the project.</summary>
    public class PressFunctionBlock : ElementSelection
    {
        public PressFunctionBlock(PropertyType type, string fullName) : base(type, fullName) { }

        public override IEnumerable<Base> Candidates(Project project)
        {
            return project.FunctionBlocks.OfType<Model.FunctionBlock.PressControl>();
        }
    }

    /// <summary>A safety output of the project.</summary>
    public class SafetyOutput : ElementSelection
    {
        public SafetyOutput(PropertyType type, string fullName) : base(type, fullName) { }

        public override IEnumerable<Base> Candidates(Project project)
        {
            return project.SafetyOutputs;
        }
    }

    /// <summary>The module an element sits on, chosen among the project's modules with terminals.</summary>
    public class Module : ModuleReference
    {
        public Module(Model.Module module) : base(module) { }

        public IEnumerable<Model.Module> Candidates(Project project)
        {
            return project.Modules.Where(m => m.Terminals.Count > 0);
        }

        public override Property.Base CreateCopy()
        {
            return new Module(Value);
        }
    }
}

namespace CALVAVO.Model.Property
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Linq;
    using CALVAVO.Model.Property.Selections;

    #endregion

    /// <summary>The manual reset input an element waits for.</summary>
    public class ManualResetInput : ElementSelection
    {
        public ManualResetInput(PropertyType type, string fullName) : base(type, fullName) { }

        public override IEnumerable<Element.Base> Candidates(Project project)
        {
            return project.Inputs;
        }
    }

    /// <summary>The muting block an element belongs to.</summary>
    public class MutingBlock : ElementSelection
    {
        public MutingBlock(PropertyType type, string fullName) : base(type, fullName) { }

        public override IEnumerable<Element.Base> Candidates(Project project)
        {
            return project.FunctionBlocks.Where(b => b.Type == ElementType.MutingB);
        }
    }

    /// <summary>The bypass block an element belongs to.</summary>
    public class BypassBlock : ElementSelection
    {
        public BypassBlock(PropertyType type, string fullName) : base(type, fullName) { }

        public override IEnumerable<Element.Base> Candidates(Project project)
        {
            return project.FunctionBlocks.Where(b => b.Type == ElementType.Mutting);
        }
    }

    /// <summary>The number of a virtual status output, from 0 to MAXIMUM_VIRTUAL_STATUS_OUTPUTS - 1.</summary>
    public class VirtualStatusOutputNumber : Integer
    {
        public VirtualStatusOutputNumber(int value) : base(PropertyType.VirtualStatusOutputNumber, value, 0, Constants.MAXIMUM_VIRTUAL_STATUS_OUTPUTS - 1) { }

        public override Base CreateCopy()
        {
            return new VirtualStatusOutputNumber(Value);
        }
    }

    /// <summary>The bit (0 to 15) of the network data that resets a virtual non-safety input.</summary>
    public class VirtualResetBitIndex : Integer
    {
        public VirtualResetBitIndex(int value) : base(PropertyType.VirtualResetBitIndex, value, 0, 15) { }

        public override Base CreateCopy()
        {
            return new VirtualResetBitIndex(Value);
        }
    }

    /// <summary>The bit (0 to 15) of the network data a virtual non-safety input takes.</summary>
    public class VirtualInputBitIndex : Integer
    {
        public VirtualInputBitIndex(int value) : base(PropertyType.VirtualInputBitIndex, value, 0, 15) { }

        public override Base CreateCopy()
        {
            return new VirtualInputBitIndex(Value);
        }
    }
}
