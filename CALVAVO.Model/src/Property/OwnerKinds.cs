/*
 * Gives Owner typed shortcuts to single properties: each getter calls Find with a PropertyType key
 * and the class expected under it, on every read and with nothing cached, so the result follows
 * the set's current contents. Several keys share a class, such as the TimeLimit, InputNode and
 * OutputNode groups, so the key and not the class picks the property.
 */
namespace CALVAVO.Model.Property
{
    #region Using Directives

    using CALVAVO.Model.Property.Enumerations;
    using CALVAVO.Model.Property.ProjectObjects;

    #endregion

    /// <summary>
    /// The accessors of the properties the edit dialog handles one by one; each gives null where the
    /// property is absent.
    /// </summary>
    public partial class Owner
    {
        #region Properties

        /// <summary>
        /// The lookup key is PropertyType.DELAY, not a key named after this accessor.
        /// </summary>
        public Delay OutputDelay { get { return Find<Delay>(PropertyType.DELAY); } }

        /// <summary>
        /// Boolean here is the property class from this namespace, as used in
        /// ModuleDescriptor.CreateDefaultProperties, not System.Boolean; its value is read from the
        /// returned object.
        /// </summary>
        public Boolean ManualUpstrokeSetting { get { return Find<Boolean>(PropertyType.ManualUpstrokeSetting); } }

        public Boolean InputActiveLockout { get { return Find<Boolean>(PropertyType.InputActiveLockout); } }

        public Boolean HasClosedLoopOutputControl { get { return Find<Boolean>(PropertyType.HasClosedLoopOutputControl); } }

        public Boolean MonitoredReset { get { return Find<Boolean>(PropertyType.MonitoredReset); } }

        /// <summary>The ISD chain (0 to Project.ISD_CHAINS - 1) an ISD input stands for.</summary>
        public Integer ISDChannel { get { return Find<Integer>(PropertyType.ISDChannel); } }

        public Integer VoltageRange { get { return Find<Integer>(PropertyType.VoltageRange); } }

        /// <summary>
        /// The key chooses the property, and the type argument names the enum class its choices
        /// come from.
        /// </summary>
        public ChoiceList<MutingModeType> MutingMode { get { return Find<ChoiceList<MutingModeType>>(PropertyType.MutingMode); } }

        public ChoiceList<OneShotType> OneShotMode { get { return Find<ChoiceList<OneShotType>>(PropertyType.OneShotMode); } }

        public ChoiceList<ManualResetOptionType> ResetOptions { get { return Find<ChoiceList<ManualResetOptionType>>(PropertyType.ResetOptions); } }

        public ChoiceList<OutputControlType> OutputControl { get { return Find<ChoiceList<OutputControlType>>(PropertyType.OutputControl); } }

        public ChoiceList<BypassOverrideModeType> BypassOverrideMode { get { return Find<ChoiceList<BypassOverrideModeType>>(PropertyType.BypassOverrideMode); } }

        public ChoiceList<SimultaneityType> Simultaneity { get { return Find<ChoiceList<SimultaneityType>>(PropertyType.Simultaneity); } }

        public ChoiceList<PowerUpType> PowerUpMode { get { return Find<ChoiceList<PowerUpType>>(PropertyType.PowerUpMode); } }

        /// <summary>
        /// This selector and LinkToSafetyOutputSelector below are the same class under different
        /// keys.
        /// </summary>
        public Selections.SafetyOutput SafetyOutputSelector { get { return Find<Selections.SafetyOutput>(PropertyType.SafetyOutputSelector); } }

        /// <summary>The safety output with an off-delay whose delay this element follows.</summary>
        public Selections.SafetyOutput LinkToSafetyOutputSelector { get { return Find<Selections.SafetyOutput>(PropertyType.LinkToSafetyOutputSelector); } }

        public PressControlColorConfig PressControlColorConfig { get { return Find<PressControlColorConfig>(PropertyType.PressControlColorConfig); } }

        public ClosedLoopOutputs ClosedLoopOutputs { get { return Find<ClosedLoopOutputs>(PropertyType.ClosedLoopOutputs); } }

        /// <summary>
        /// A time limit, separate from the MutingMode choice list above.
        /// </summary>
        public TimeLimit Muting { get { return Find<TimeLimit>(PropertyType.Muting); } }

        public TimeLimit MaximumEnablingTime { get { return Find<TimeLimit>(PropertyType.MaximumEnablingTime); } }

        public TimeLimit BypassTimeLimit { get { return Find<TimeLimit>(PropertyType.BypassTimeLimit); } }

        public TimeLimit MutingEndDelay { get { return Find<TimeLimit>(PropertyType.MutingEndDelay); } }

        /// <summary>
        /// The two debounce limits are separate keys, one for each direction of change.
        /// </summary>
        public TimeLimit DebounceTimeClosedOpen { get { return Find<TimeLimit>(PropertyType.DebounceTimeClosedOpen); } }

        public TimeLimit DebounceTimeOpenClosed { get { return Find<TimeLimit>(PropertyType.DebounceTimeOpenClosed); } }

        public TimeLimit InchPeriod { get { return Find<TimeLimit>(PropertyType.InchPeriod); } }

        public TimeLimit InchDutyCycle { get { return Find<TimeLimit>(PropertyType.InchDutyCycle); } }

        /// <summary>
        /// The InputNode accessors differ only in key; each names a different input role.
        /// </summary>
        public InputNode InputNodeAVM { get { return Find<InputNode>(PropertyType.InputNodeAVM); } }

        public InputNode InputNodeBypass { get { return Find<InputNode>(PropertyType.InputNodeBypass); } }

        public InputNode InputNodePressControlMode { get { return Find<InputNode>(PropertyType.InputNodePressControlMode); } }

        public InputNode InputNodePressControlInputs { get { return Find<InputNode>(PropertyType.InputNodePressControlInputs); } }

        public InputNode InputNodePressControlSQS { get { return Find<InputNode>(PropertyType.InputNodePressControlSQS); } }

        public InputNode InputNodePressControlMuteSensor { get { return Find<InputNode>(PropertyType.InputNodePressControlMuteSensor); } }

        /// <summary>
        /// High and low output nodes are separate keys of the same class.
        /// </summary>
        public OutputNode OutputNodeHigh { get { return Find<OutputNode>(PropertyType.OutputNodeHigh); } }

        public OutputNode OutputNodeLow { get { return Find<OutputNode>(PropertyType.OutputNodeLow); } }

        #endregion Properties
    }
}
