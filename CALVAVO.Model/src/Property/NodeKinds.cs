namespace CALVAVO.Model.Property
{
    #region Using Directives

    using System;
    using System.Collections.Generic;

    #endregion

    /// <summary>
    /// The kinds of node, one class per kind, so that code can tell a node's role by its type
    /// (for example the initials the functional view shows). Each kind has its own PropertyType;
    /// Create turns a PropertyType into a node of its kind, and a type with no kind of its own
    /// gives a plain InputNode or OutputNode.
    /// </summary>
    public static class NodeKinds
    {
        private static readonly Dictionary<PropertyType, Func<InputNode>> _InputKinds = new Dictionary<PropertyType, Func<InputNode>>
        {
            { PropertyType.InputNodePrimary, () => new InputNodePrimary() },
            { PropertyType.InputNodeAVM, () => new InputNodeAVM() },
            { PropertyType.InputNodeBypass, () => new InputNodeBypass() },
            { PropertyType.InputNodeCancelDelay, () => new InputNodeCancelDelay() },
            { PropertyType.InputNodeEDM, () => new InputNodeEDM() },
            { PropertyType.InputNodeEnablingDevice, () => new InputNodeEnablingDevice() },
            { PropertyType.InputNodeESRP, () => new InputNodeESRP() },
            { PropertyType.InputNodeFaultReset, () => new InputNodeFaultReset() },
            { PropertyType.InputNodeJog, () => new InputNodeJog() },
            { PropertyType.InputNodeLatchReset, () => new InputNodeLatchReset() },
            { PropertyType.InputNodeMuteEnable, () => new InputNodeMuteEnable() },
            { PropertyType.MutePair1, () => new InputNodeMutePair1() },
            { PropertyType.MutePair2, () => new InputNodeMutePair2() },
            { PropertyType.InputNodeReset, () => new InputNodeReset() },
            { PropertyType.InputNodeResetEnable, () => new InputNodeResetEnable() },
            { PropertyType.InputNodeSet, () => new InputNodeSet() },
            { PropertyType.InputNodeTHC, () => new InputNodeTHC() },
            { PropertyType.InputNodePressControlTOS, () => new InputNodePressControlTOS() },
            { PropertyType.InputNodePressControlBOS, () => new InputNodePressControlBOS() },
            { PropertyType.InputNodePressControlMode, () => new InputNodePressControlMode() },
            { PropertyType.InputNodeModeRun, () => new InputNodeModeRun() },
            { PropertyType.InputNodeModeInchUp, () => new InputNodeModeInchUp() },
            { PropertyType.InputNodeModeInchDown, () => new InputNodeModeInchDown() },
            { PropertyType.InputNodePressControlInputs, () => new InputNodePressControlInputs() },
            { PropertyType.InputNodePressControlPIP, () => new InputNodePressControlPIP() },
            { PropertyType.InputNodePressControlSQS, () => new InputNodePressControlSQS() },
            { PropertyType.InputNodePressControlMutableSafety, () => new InputNodePressControlMutableSafety() },
            { PropertyType.InputNodePressControlFootPedal, () => new InputNodePressControlFootPedal() },
            { PropertyType.InputNodePressControlPressure, () => new InputNodePressControlPressure() },
            { PropertyType.InputNodePressControlMuteSensor, () => new InputNodePressControlMuteSensor() },
        };

        private static readonly Dictionary<PropertyType, Func<OutputNode>> _OutputKinds = new Dictionary<PropertyType, Func<OutputNode>>
        {
            { PropertyType.OutputNodePrimary, () => new OutputNodePrimary() },
            { PropertyType.OutputNodeSecondary, () => new OutputNodeSecondary() },
            { PropertyType.OutputNodeUp, () => new OutputNodeUp() },
            { PropertyType.OutputNodeDown, () => new OutputNodeDown() },
            { PropertyType.OutputNodeHigh, () => new OutputNodeHigh() },
            { PropertyType.OutputNodeLow, () => new OutputNodeLow() },
        };

        public static InputNode CreateInputNode(PropertyType type)
        {
            Func<InputNode> create;
            return _InputKinds.TryGetValue(type, out create) ? create() : new InputNode(type);
        }

        public static OutputNode CreateOutputNode(PropertyType type)
        {
            Func<OutputNode> create;
            return _OutputKinds.TryGetValue(type, out create) ? create() : new OutputNode(type);
        }
    }

    /// <summary>Input node: the main input of a block.</summary>
    public class InputNodePrimary : InputNode
    {
        public InputNodePrimary() : base(PropertyType.InputNodePrimary)
        {
        }
    }

    /// <summary>Input node: adjustable valve monitoring.</summary>
    public class InputNodeAVM : InputNode
    {
        public InputNodeAVM() : base(PropertyType.InputNodeAVM)
        {
        }
    }

    /// <summary>Input node: bypass.</summary>
    public class InputNodeBypass : InputNode
    {
        public InputNodeBypass() : base(PropertyType.InputNodeBypass)
        {
        }
    }

    /// <summary>Input node: cancel of an off-delay.</summary>
    public class InputNodeCancelDelay : InputNode
    {
        public InputNodeCancelDelay() : base(PropertyType.InputNodeCancelDelay)
        {
        }
    }

    /// <summary>Input node: external device monitoring.</summary>
    public class InputNodeEDM : InputNode
    {
        public InputNodeEDM() : base(PropertyType.InputNodeEDM)
        {
        }
    }

    /// <summary>Input node: enabling device.</summary>
    public class InputNodeEnablingDevice : InputNode
    {
        public InputNodeEnablingDevice() : base(PropertyType.InputNodeEnablingDevice)
        {
        }
    }

    /// <summary>Input node: emergency stop / rope pull.</summary>
    public class InputNodeESRP : InputNode
    {
        public InputNodeESRP() : base(PropertyType.InputNodeESRP)
        {
        }
    }

    /// <summary>Input node: fault reset.</summary>
    public class InputNodeFaultReset : InputNode
    {
        public InputNodeFaultReset() : base(PropertyType.InputNodeFaultReset)
        {
        }
    }

    /// <summary>Input node: jog.</summary>
    public class InputNodeJog : InputNode
    {
        public InputNodeJog() : base(PropertyType.InputNodeJog)
        {
        }
    }

    /// <summary>Input node: latch reset.</summary>
    public class InputNodeLatchReset : InputNode
    {
        public InputNodeLatchReset() : base(PropertyType.InputNodeLatchReset)
        {
        }
    }

    /// <summary>Input node: mute enable.</summary>
    public class InputNodeMuteEnable : InputNode
    {
        public InputNodeMuteEnable() : base(PropertyType.InputNodeMuteEnable)
        {
        }
    }

    /// <summary>Input node: first muting sensor pair.</summary>
    public class InputNodeMutePair1 : InputNode
    {
        public InputNodeMutePair1() : base(PropertyType.MutePair1)
        {
        }
    }

    /// <summary>Input node: second muting sensor pair.</summary>
    public class InputNodeMutePair2 : InputNode
    {
        public InputNodeMutePair2() : base(PropertyType.MutePair2)
        {
        }
    }

    /// <summary>Input node: reset.</summary>
    public class InputNodeReset : InputNode
    {
        public InputNodeReset() : base(PropertyType.InputNodeReset)
        {
        }
    }

    /// <summary>Input node: reset enable.</summary>
    public class InputNodeResetEnable : InputNode
    {
        public InputNodeResetEnable() : base(PropertyType.InputNodeResetEnable)
        {
        }
    }

    /// <summary>Input node: set (flip-flops).</summary>
    public class InputNodeSet : InputNode
    {
        public InputNodeSet() : base(PropertyType.InputNodeSet)
        {
        }
    }

    /// <summary>Input node: two-hand control.</summary>
    public class InputNodeTHC : InputNode
    {
        public InputNodeTHC() : base(PropertyType.InputNodeTHC)
        {
        }
    }

    /// <summary>Input node: press control top of stroke.</summary>
    public class InputNodePressControlTOS : InputNode
    {
        public InputNodePressControlTOS() : base(PropertyType.InputNodePressControlTOS)
        {
        }
    }

    /// <summary>Input node: press control bottom of stroke.</summary>
    public class InputNodePressControlBOS : InputNode
    {
        public InputNodePressControlBOS() : base(PropertyType.InputNodePressControlBOS)
        {
        }
    }

    /// <summary>Input node: press control mode.</summary>
    public class InputNodePressControlMode : InputNode
    {
        public InputNodePressControlMode() : base(PropertyType.InputNodePressControlMode)
        {
        }
    }

    /// <summary>Input node: mode: run.</summary>
    public class InputNodeModeRun : InputNode
    {
        public InputNodeModeRun() : base(PropertyType.InputNodeModeRun)
        {
        }
    }

    /// <summary>Input node: mode: inch up.</summary>
    public class InputNodeModeInchUp : InputNode
    {
        public InputNodeModeInchUp() : base(PropertyType.InputNodeModeInchUp)
        {
        }
    }

    /// <summary>Input node: mode: inch down.</summary>
    public class InputNodeModeInchDown : InputNode
    {
        public InputNodeModeInchDown() : base(PropertyType.InputNodeModeInchDown)
        {
        }
    }

    /// <summary>Input node: press control inputs block.</summary>
    public class InputNodePressControlInputs : InputNode
    {
        public InputNodePressControlInputs() : base(PropertyType.InputNodePressControlInputs)
        {
        }
    }

    /// <summary>Input node: press control PIP.</summary>
    public class InputNodePressControlPIP : InputNode
    {
        public InputNodePressControlPIP() : base(PropertyType.InputNodePressControlPIP)
        {
        }
    }

    /// <summary>Input node: press control SQS.</summary>
    public class InputNodePressControlSQS : InputNode
    {
        public InputNodePressControlSQS() : base(PropertyType.InputNodePressControlSQS)
        {
        }
    }

    /// <summary>Input node: press control mutable safety.</summary>
    public class InputNodePressControlMutableSafety : InputNode
    {
        public InputNodePressControlMutableSafety() : base(PropertyType.InputNodePressControlMutableSafety)
        {
        }
    }

    /// <summary>Input node: press control foot pedal.</summary>
    public class InputNodePressControlFootPedal : InputNode
    {
        public InputNodePressControlFootPedal() : base(PropertyType.InputNodePressControlFootPedal)
        {
        }
    }

    /// <summary>Input node: press control pressure.</summary>
    public class InputNodePressControlPressure : InputNode
    {
        public InputNodePressControlPressure() : base(PropertyType.InputNodePressControlPressure)
        {
        }
    }

    /// <summary>Input node: press control mute sensor.</summary>
    public class InputNodePressControlMuteSensor : InputNode
    {
        public InputNodePressControlMuteSensor() : base(PropertyType.InputNodePressControlMuteSensor)
        {
        }
    }

    /// <summary>Output node: the main output.</summary>
    public class OutputNodePrimary : OutputNode
    {
        public OutputNodePrimary() : base(PropertyType.OutputNodePrimary)
        {
        }
    }

    /// <summary>Output node: the secondary output.</summary>
    public class OutputNodeSecondary : OutputNode
    {
        public OutputNodeSecondary() : base(PropertyType.OutputNodeSecondary)
        {
        }
    }

    /// <summary>Output node: press up.</summary>
    public class OutputNodeUp : OutputNode
    {
        public OutputNodeUp() : base(PropertyType.OutputNodeUp)
        {
        }
    }

    /// <summary>Output node: press down.</summary>
    public class OutputNodeDown : OutputNode
    {
        public OutputNodeDown() : base(PropertyType.OutputNodeDown)
        {
        }
    }

    /// <summary>Output node: high.</summary>
    public class OutputNodeHigh : OutputNode
    {
        public OutputNodeHigh() : base(PropertyType.OutputNodeHigh)
        {
        }
    }

    /// <summary>Output node: low.</summary>
    public class OutputNodeLow : OutputNode
    {
        public OutputNodeLow() : base(PropertyType.OutputNodeLow)
        {
        }
    }
}
