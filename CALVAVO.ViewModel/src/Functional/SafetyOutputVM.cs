namespace CALVAVO.ViewModel.Functional
{
    #region Using Directives

    using System;
    using CALVAVO.Language;
    using CALVAVO.Model;
    using CALVAVO.Model.Property.Enumerations;
    using CALVAVO.ViewModel.Messages;
    using CALVAVO.ViewModel.Text;

    #endregion

    /// <summary>
    /// A safety output on a functional page, with its delay: the kind of delay (DelayType) and,
    /// while it has one, its time (DelayLabel); in live mode, the delay while it runs (the timer).
    /// </summary>
    public class SafetyOutputVM : FunctionalElementVM
    {
        public SafetyOutputVM(FunctionalPageVM parent, Model.Element.SafetyOutput safetyOutput)
            : base(parent, safetyOutput)
        {
            MessengerInstance.Register<UpdateTimerProgressMessage>(this, m =>
            {
                if (m.ElementTimer.Element == Element)
                {
                    _timerLeft = m.ElementTimer.Time;
                    RaisePropertyChanged(string.Empty);
                }
            });
        }

        private TimeSpan _timerLeft;

        /// <summary>Whether the delay runs (live mode).</summary>
        public bool IsTimerRunning
        {
            get { return _timerLeft > TimeSpan.Zero; }
        }

        /// <summary>The time left of the running delay, e.g. "1.5 s".</summary>
        public string TimerLabel
        {
            get { return new TimeSpanTextVM(_timerLeft).Translate(Translations.GetCultureInfo()); }
        }

        /// <summary>How much of the delay has run, in percent.</summary>
        public int TimerPercent
        {
            get { return Delay == null || Delay.DelayValue <= TimeSpan.Zero ? 0 : (int)(100 - 100 * _timerLeft.TotalMilliseconds / Delay.DelayValue.TotalMilliseconds); }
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
