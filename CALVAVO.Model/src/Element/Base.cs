/*
 * Holds what every configuration element shares: a fixed category, kind and grid row height, plus
 * a property set that can be replaced. The element hooks the PropertyChanged event of each
 * property in its current set and turns any change into its own Updated event, which also fires
 * whenever the whole set is swapped. Subclasses supply everything through the protected
 * constructor, which refuses a null set before the first assignment. UpdatedEventInfo carries the
 * add and remove lambdas for Updated so listeners can subscribe weakly.
 */
namespace CALVAVO.Model.Element
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using CALVAVO.Common.WeakEvents;
    using CALVAVO.Model.Property;

    #endregion

    /// <summary>
    /// An element of the configuration: its kind, its group and its properties. The properties'
    /// Parent is this element.
    /// </summary>
    public abstract class Base
    {
        #region Fields

        private readonly CategoryType _Category;
        private readonly ElementType _Type;
        private readonly int _GridRowHeight;
        /// <summary>
        /// Assign through the Properties setter rather than this field, so handlers move to the new
        /// set and its Parent is set.
        /// </summary>
        protected Owner _Properties;

        #endregion Fields

        #region Events

        /// <summary>Raised when the properties are replaced or one of them changes.</summary>
        public event EventHandler Updated;

        /// <summary>The Updated event, for weak subscriptions.</summary>
        public static readonly WeakEventInfo<Base> UpdatedEventInfo =
            new WeakEventInfo<Base>((element, handler) => element.Updated += handler, (element, handler) => element.Updated -= handler);

        #endregion Events

        #region Constructors

        protected Base(CategoryType category, ElementType type, int gridRowHeight, Owner initialProperties)
        {
            // The setter dereferences the new set, so null is refused here with a named argument
            // instead of failing inside the setter.
            if (initialProperties == null)
            {
                throw new ArgumentNullException("initialProperties");
            }
            _Category = category;
            _Type = type;
            _GridRowHeight = gridRowHeight;
            Properties = initialProperties;
        }

        #endregion Constructors

        #region Properties

        public CategoryType Category
        {
            get { return _Category; }
        }

        public ElementType Type
        {
            get { return _Type; }
        }

        /// <summary>How many grid rows the element takes on a functional page.</summary>
        public int GridRowHeight
        {
            get { return _GridRowHeight; }
        }

        public Owner Properties
        {
            get { return _Properties; }
            set
            {
                // Unhook the old set first so its properties stop raising Updated on this element;
                // on the first assignment from the constructor the field is still null and this is
                // skipped.
                if (_Properties != null)
                {
                    foreach (Property.Base property in _Properties)
                    {
                        property.PropertyChanged -= Property_PropertyChanged;
                    }
                }
                _Properties = value;
                _Properties.Parent = this;
                foreach (Property.Base property in _Properties)
                {
                    property.PropertyChanged += Property_PropertyChanged;
                }
                // Replacing the set counts as an update, even the first time from the constructor,
                // when no handler can be attached yet.
                OnUpdated();
            }
        }

        /// <summary>
        /// Virtual so a subclass can build a longer name; here it is just the value of the set's
        /// Name property.
        /// </summary>
        public virtual string FullName
        {
            get { return _Properties.Name.Value; }
        }

        #endregion Properties

        #region Methods

        private void Property_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnUpdated();
        }

        private void OnUpdated()
        {
            // Copying the delegate to a local first means a handler removed between the null test
            // and the call cannot leave a null to invoke.
            var handler = Updated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion Methods
    }
}
