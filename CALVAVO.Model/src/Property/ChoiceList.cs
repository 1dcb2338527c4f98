/*
 * Keeps a value restricted to a list of choices fixed at construction: the list is copied to an
 * array once, and the Value setter checks membership before handing the value to the base.
 */
namespace CALVAVO.Model.Property
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    #endregion

    /// <summary>
    /// A value picked from a fixed list of choices; a value outside the list is refused.
    /// </summary>
    public class ChoiceList<T> : ValueOf<T>
    {
        #region Fields

        private readonly T[] _Choices;

        #endregion Fields

        #region Constructors

        public ChoiceList(PropertyType type, IEnumerable<T> choices, T defaultValue) : base(type, defaultValue)
        {
            // ToArray takes a snapshot, so later changes to the caller's sequence do not alter the
            // choices.
            _Choices = choices.ToArray();
        }

        #endregion Constructors

        #region Properties

        public IEnumerable<T> Choices
        {
            get { return _Choices; }
        }

        public override T Value
        {
            get { return base.Value; }
            set
            {
                // Contains uses default equality, so enum choices are compared by value.
                if (!_Choices.Contains(value))
                {
                    throw new ArgumentOutOfRangeException("value", value, "Not one of the choices");
                }
                base.Value = value;
            }
        }

        #endregion Properties

        #region Methods

        public override Base CreateCopy()
        {
            // The copy reuses the same array, which this class never writes to, and starts from
            // the current value.
            return new ChoiceList<T>(Type, _Choices, Value);
        }

        #endregion Methods
    }
}
