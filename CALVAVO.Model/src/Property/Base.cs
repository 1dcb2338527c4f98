namespace CALVAVO.Model.Property
{
    #region Using Directives

    using System.ComponentModel;

    #endregion

    /// <summary>
    /// One typed value held by an Owner; the type fixes what the value means.
    /// </summary>
    public abstract class Base : INotifyPropertyChanged
    {
        #region Fields

        private readonly PropertyType _Type;

        #endregion Fields

        #region Constructors

        protected Base(PropertyType type)
        {
            _Type = type;
        }

        #endregion Constructors

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Properties

        public PropertyType Type
        {
            get { return _Type; }
        }

        /// <summary>The owner this property was added to, or null while it stands alone.</summary>
        public Owner Owner { get; internal set; }

        #endregion Properties

        #region Methods

        /// <summary>True when the other property is of the same kind and holds the same value.</summary>
        public abstract bool DoesValueMatch(Base other);

        /// <summary>A new property of the same type and value, not added to any owner.</summary>
        public abstract Base CreateCopy();

        protected void FirePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Methods
    }
}
