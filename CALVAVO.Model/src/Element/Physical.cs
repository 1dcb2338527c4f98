/*
 * Gives an element a parent module, wiring terminals and a slot-qualified name, all read from the
 * inherited _Properties. Terminals come from the element's circuit when one is set; otherwise its
 * own User is used. ParentModule and FullName both need a module property with a non-null value,
 * and FullName also needs a name, or they throw ArgumentNullException.
 */
namespace CALVAVO.Model.Element
{
    #region Using Directives

    using System;
    using CALVAVO.Model.Property;
    using CALVAVO.Model.Terminals;

    #endregion

    public abstract class Physical : Base, IUser, IPhysicalElement
    {
        #region Fields

        /// <summary>
        /// Created with the element and returned by TerminalUser only while _Properties.Circuit is
        /// null.
        /// </summary>
        protected User _TerminalUser = new User();

        #endregion Fields

        #region Constructors

        protected Physical(CategoryType category, ElementType type, int gridRowHeight, Module parentModule, Owner initialProperties) : base(category, type, gridRowHeight, initialProperties)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>The terminals the element is wired to: those of its circuit when it has one.</summary>
        public User TerminalUser
        {
            get { return _Properties.Circuit != null ? _Properties.Circuit.TerminalUser : _TerminalUser; }
        }

        public Module ParentModule
        {
            // Both a missing module property and one whose Value is null raise the same
            // ArgumentNullException.
            get
            {
                if (_Properties.Module == null)
                {
                    throw new ArgumentNullException("_Properties.Module");
                }
                if (_Properties.Module.Value == null)
                {
                    throw new ArgumentNullException("_Properties.Module");
                }
                return _Properties.Module.Value;
            }
        }

        public override string FullName
        {
            // Slot 3 and name "K1" give "M3:K1"; the name is checked first, then the module and
            // its value.
            get
            {
                if (_Properties.Name == null)
                {
                    throw new ArgumentNullException("_Properties.Name");
                }
                if (_Properties.Module == null)
                {
                    throw new ArgumentNullException("_Properties.Module");
                }
                if (_Properties.Module.Value == null)
                {
                    throw new ArgumentNullException("_Properties.Module.Value");
                }
                return "M" + _Properties.Module.Value.SlotNumber.ToString() + ":" + _Properties.Name.Value;
            }
        }

        #endregion Properties
    }
}
