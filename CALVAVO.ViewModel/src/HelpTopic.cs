/*
 * Lists the instruction-manual topics the program can open, each tied to its page by a
 * DescriptionAttribute (from System.ComponentModel) that holds the page's path inside the manual.
 * Code that has a HelpTopic reads that attribute to find the page to open. The members are grouped
 * by the manual's subject areas: the document itself, the tabs, the project and its modules, input
 * devices, press control, function and logic blocks, and outputs. None is the only member with no
 * attribute. A new topic needs both a member and the path of its page.
 */
using System.ComponentModel;

namespace CALVAVO.ViewModel
{
    /// <summary>
    /// A topic of the instruction manual (CALVAVO-2_Instruction-Manual_en.chm). The Description of
    /// each member is the topic's page in the manual, which HelpProvider opens; a member without one
    /// opens the manual at its first page.
    /// </summary>
    public enum HelpTopic
    {
        /// <summary>
        /// No particular topic (InfoButtonControl's default): the manual opens at its first page.
        /// </summary>
        None,

        /// <summary>
        /// Each path is relative to the manual's root, under html/, and ends in .htm. Every
        /// member's name spells the same file name in capitals, without the folder or the
        /// extension.
        /// </summary>
        [Description("html/about_this_document.htm")]
        ABOUT_THIS_DOCUMENT,

        // The tabs (HelpProvider.OnHelp).
        [Description("html/equipment_tab.htm")]
        EQUIPMENT_TAB,

        [Description("html/functional_view_tab.htm")]
        FUNCTIONAL_VIEW_TAB,

        [Description("html/wiring_diagram_tab.htm")]
        WIRING_DIAGRAM_TAB,

        [Description("html/ladder_logic_tab.htm")]
        LADDER_LOGIC_TAB,

        [Description("html/industrial_ethernet_tab.htm")]
        INDUSTRIAL_ETHERNET_TAB,

        [Description("html/configuration_summary_tab.htm")]
        CONFIGURATION_SUMMARY_TAB,

        [Description("html/live_mode.htm")]
        LIVE_MODE,

        // The project and its modules.
        [Description("html/project_settings.htm")]
        PROJECT_SETTINGS,

        [Description("html/interface_modules.htm")]
        INTERFACE_MODULES,

        /// <summary>
        /// The name carries the page's whole file name, however long, as every other member does.
        /// </summary>
        [Description("html/sc10_2_automatic_terminal_optimization_ato_feature_with_external_terminal_blocks_etb.htm")]
        SC10_2_AUTOMATIC_TERMINAL_OPTIMIZATION_ATO_FEATURE_WITH_EXTERNAL_TERMINAL_BLOCKS_ETB,

        // Input devices.
        [Description("html/emergency_stop_push_buttons.htm")]
        EMERGENCY_STOP_PUSH_BUTTONS,

        [Description("html/rope_cable_pull.htm")]
        ROPE_CABLE_PULL,

        [Description("html/enabling_device.htm")]
        ENABLING_DEVICE,

        [Description("html/interlocked_guard_or_gate.htm")]
        INTERLOCKED_GUARD_OR_GATE,

        [Description("html/optical_sensor.htm")]
        OPTICAL_SENSOR,

        [Description("html/two_hand_control.htm")]
        TWO_HAND_CONTROL,

        [Description("html/safety_mat.htm")]
        SAFETY_MAT,

        [Description("html/protective_safety_stop.htm")]
        PROTECTIVE_SAFETY_STOP,

        [Description("html/external_device_monitoring_edm.htm")]
        EXTERNAL_DEVICE_MONITORING_EDM,

        [Description("html/muting_sensor.htm")]
        MUTING_SENSOR,

        [Description("html/bypass_switch.htm")]
        BYPASS_SWITCH,

        [Description("html/adjustable_valve_monitoring_avm_function.htm")]
        ADJUSTABLE_VALVE_MONITORING_AVM_FUNCTION,

        [Description("html/safety_input_bus_monitor.htm")]
        SAFETY_INPUT_BUS_MONITOR,

        [Description("html/isd_inputs.htm")]
        ISD_INPUTS,

        [Description("html/foot_switch.htm")]
        FOOT_SWITCH,

        [Description("html/non_safety_input_devices.htm")]
        NON_SAFETY_INPUT_DEVICES,

        [Description("html/virtual_non_safety_input_devices.htm")]
        VIRTUAL_NON_SAFETY_INPUT_DEVICES,

        // Press control.
        [Description("html/press_control.htm")]
        PRESS_CONTROL,

        [Description("html/press_control_inputs_function_block.htm")]
        PRESS_CONTROL_INPUTS_FUNCTION_BLOCK,

        [Description("html/cycle_initiation_for_press_control_function_block.htm")]
        CYCLE_INITIATION_FOR_PRESS_CONTROL_FUNCTION_BLOCK,

        [Description("html/press_control_mute_sensor.htm")]
        PRESS_CONTROL_MUTE_SENSOR,

        [Description("html/press_control_sequential_stop_sqs_function.htm")]
        PRESS_CONTROL_SEQUENTIAL_STOP_SQS_FUNCTION,

        [Description("html/press_control_status_output_functionality.htm")]
        PRESS_CONTROL_STATUS_OUTPUT_FUNCTIONALITY,

        // Function and logic blocks.
        [Description("html/logic_blocks.htm")]
        LOGIC_BLOCKS,

        [Description("html/bypass_block.htm")]
        BYPASS_BLOCK,

        [Description("html/enabling_device_block.htm")]
        ENABLING_DEVICE_BLOCK,

        [Description("html/latch_reset_block.htm")]
        LATCH_RESET_BLOCK,

        [Description("html/muting_block.htm")]
        MUTING_BLOCK,

        /// <summary>
        /// The member name is as long as its page's file name, so renaming the page means renaming
        /// the member and every use of it.
        /// </summary>
        [Description("html/two_hand_control_block_xs_sc26_fid_4_and_later_and_sc10_2_fid_2_and_later.htm")]
        TWO_HAND_CONTROL_BLOCK_XS_SC26_FID_4_AND_LATER_AND_SC10_2_FID_2_AND_LATER,

        [Description("html/delay_block.htm")]
        DELAY_BLOCK,

        [Description("html/mode_function_block.htm")]
        MODE_FUNCTION_BLOCK,

        [Description("html/one_shot_block.htm")]
        ONE_SHOT_BLOCK,

        // Outputs.
        [Description("html/solid_state_safety_outputs.htm")]
        SOLID_STATE_SAFETY_OUTPUTS,

        [Description("html/safety_relay_outputs.htm")]
        SAFETY_RELAY_OUTPUTS,

        [Description("html/sc10_2_safety_relay_outputs.htm")]
        SC10_2_SAFETY_RELAY_OUTPUTS,

        /// <summary>
        /// Members take implicit values in declaration order, starting from None at 0. A member
        /// inserted anywhere above this one shifts the numeric value of every member after it.
        /// </summary>
        [Description("html/status_outputs.htm")]
        STATUS_OUTPUTS
    }
}
