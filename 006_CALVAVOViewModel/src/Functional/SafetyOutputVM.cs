namespace CALVAVO.ViewModel.Functional
{
    #region Using Directives

    using CALVAVO.Model;
    using CALVAVO.Model.Property.Enumerations;
    using CALVAVO.ViewModel.Text;

    #endregion

    /// <summary>
    /// A safety output on a functional page, with its delay: the kind of delay (DelayType) and,
    /// while it has one, its time (DelayLabel).
    /// </summary>
    public class SafetyOutputVM : FunctionalElementVM
    {
        public SafetyOutputVM(FunctionalPageVM parent, Model.Element.SafetyOutput safetyOutput)
            : base(parent, safetyOutput)
        {
        }

        public DelayType DelayType
        {
            get { return Delay != null ? Delay.DelayType : DelayType.NONE; }
        }

        /// <summary>The delay time, e.g. "2.5 s"; null without a delay.</summary>
        public TextVM DelayLabel
        {
            get { return DelayType != DelayType.NONE ? new TimeSpanTextVM(Delay.DelayValue) : null; }
        }

        private Delay Delay
        {
            get { return Element.Properties.Delay; }
        }
    }
}
