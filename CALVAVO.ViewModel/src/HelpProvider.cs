/*
 * Maps the user's current context to a topic in a compiled HTML help manual and opens it through
 * Windows Forms help. OnHelp picks a topic from the view model behind the selected tab.
 * ShowHelp(ElementType) asks GetHelpTopic for an element's topic. Both paths end in
 * ShowHelp(HelpTopic?), which opens the manual and then jumps to the topic named by the enum
 * member's Description attribute. The root view model is read at each call for the selected tab,
 * the analog-input flag that picks the manual file, and the SC10 flag that redirects two element
 * topics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CALVAVO.Model;

namespace CALVAVO.ViewModel
{
  /// <summary>
  /// Opens the instruction manual on the topic that matches the current tab or a chosen element.
  /// </summary>
  public class HelpProvider {
    #region Fields
    /// <summary>
    /// Shared root view model; it is read on every call, so the current tab, the analog-input flag
    /// and the series flag are taken at the moment help is requested.
    /// </summary>
    private RootVM rootVM;
    /// <summary>
    /// Bare file name only; HelpFilePath joins it to the entry executable's directory.
    /// </summary>
    private const String HELP_FILEPATH_STANDARD = "CALVAVO-2_Instruction-Manual_en.chm";
    private const String HELP_FILEPATH_WITH_ANALOG_INPUT_FEATURE = "CALVAVO-2_Instruction-Manual_A_en.chm";

    /// <summary>
    /// Per-instance element-to-topic table, empty until the first GetHelpTopic call fills it;
    /// several element types share one topic.
    /// </summary>
    private Dictionary<ElementType, HelpTopic> dictionaryElementHelpTopic = new Dictionary<ElementType, HelpTopic>();
    #endregion

    #region Constructor
    /// <summary>
    /// The root view model is stored as given, and every member dereferences it later.
    /// </summary>
    public HelpProvider(RootVM rootVM) {
      this.rootVM = rootVM;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Recomputed on each access, so toggling AnalogInputFeature switches the manual on the next
    /// help request without rebuilding this provider.
    /// </summary>
    private String HelpFilePath {
      get {
        // The manual sits beside the entry executable, and the analog-input feature selects a
        // different manual file.
        return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), rootVM.AnalogInputFeature ? HELP_FILEPATH_WITH_ANALOG_INPUT_FEATURE : HELP_FILEPATH_STANDARD);
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Opens help for whichever tab is currently selected; ShowHelp(ElementType) is the entry point
    /// for a single element instead.
    /// </summary>
    public void OnHelp() 
    {
        // Any tab not listed here leaves the topic null, which opens "about this document".
        HelpTopic? helpTopic = null;
        // Tabs are identified by comparing the tab's DataContext with each child view model of the
        // root, checked in this order, so the first match wins.
        if (rootVM.CurrentTabSelection.DataContext == rootVM.Equipment) 
        {
            helpTopic = HelpTopic.EQUIPMENT_TAB;
        } 
        else if (rootVM.CurrentTabSelection.DataContext == rootVM.Functional) 
        {
            helpTopic = HelpTopic.FUNCTIONAL_VIEW_TAB;
        } 
        else if (rootVM.CurrentTabSelection.DataContext == rootVM.WiringDiagram) 
        {
            helpTopic = HelpTopic.WIRING_DIAGRAM_TAB;
        } 
        else if (rootVM.CurrentTabSelection.DataContext == rootVM.LL) 
        {
            helpTopic = HelpTopic.LADDER_LOGIC_TAB;
        } 
        else if (rootVM.CurrentTabSelection.DataContext == rootVM.IE) 
        {
            helpTopic = HelpTopic.INDUSTRIAL_ETHERNET_TAB;
        } 
        else if (rootVM.CurrentTabSelection.DataContext == rootVM.ConfigSummary) 
        {
            helpTopic = HelpTopic.CONFIGURATION_SUMMARY_TAB;
        } 
        else if (rootVM.CurrentTabSelection.DataContext == rootVM.OffCause) 
        {
            // The tab backed by OffCause opens the live-mode topic rather than a topic of its own.
            helpTopic = HelpTopic.LIVE_MODE;
        }
        
        // A null topic is passed on as is; ShowHelp supplies the default.
        ShowHelp(helpTopic);
    }

    /// <summary>
    /// Shared end point of both help paths; a null topic counts as no specific topic.
    /// </summary>
    public void ShowHelp(HelpTopic? helpTopic) {
      if (!helpTopic.HasValue) {
        // Null becomes ABOUT_THIS_DOCUMENT, so the manual always navigates somewhere, provided
        // that member carries a Description.
        helpTopic = HelpTopic.ABOUT_THIS_DOCUMENT;
      }

      // Opens the manual first, then navigates to the topic. If the topic has no Description
      // attribute, the manual stays open at its default page.
      Help.ShowHelp(null, HelpFilePath);

      // The topic name is looked up through its enum field's Description attribute. A HelpTopic
      // value with no named field would make FirstOrDefault return null and throw.
      var attribute = typeof(HelpTopic).GetMember(helpTopic.Value.ToString())
                                        .Where(member => member.MemberType == MemberTypes.Field)
                                        .FirstOrDefault().GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false)
                                        .Cast<System.ComponentModel.DescriptionAttribute>()
                                        .SingleOrDefault();

      // A null here only skips the navigation call; the manual opened above stays on its default
      // page.
      if (attribute != null) {
        // The Description text is handed to the help viewer as the keyword, so it has to match the
        // topic name inside the manual.
        Help.ShowHelp(null, HelpFilePath, attribute.Description);
      }
    }

    /// <summary>
    /// Never passes null on, because GetHelpTopic always returns a topic, using ABOUT_THIS_DOCUMENT
    /// when the element has no entry.
    /// </summary>
    public void ShowHelp(ElementType elementType) {
      ShowHelp(GetHelpTopic(elementType));
    }

    /// <summary>
    /// The topic of an element type, as ShowHelp(ElementType) opens it.
    /// </summary>
    public HelpTopic GetHelpTopic(ElementType elementType) {
      // Default result for element types that have no entry in the table.
      HelpTopic helpTopic = HelpTopic.ABOUT_THIS_DOCUMENT;

      // The table is filled lazily on the first call and reused afterwards; Add would throw if it
      // were filled twice.
      if (this.dictionaryElementHelpTopic.Count == 0) {
        // InterlockGuard and GuardSwitch are two element types that share a single manual topic.
        dictionaryElementHelpTopic.Add(ElementType.InterlockGuard, HelpTopic.INTERLOCKED_GUARD_OR_GATE);
        dictionaryElementHelpTopic.Add(ElementType.GuardSwitch, HelpTopic.INTERLOCKED_GUARD_OR_GATE);
        dictionaryElementHelpTopic.Add(ElementType.OptoSafetyBox, HelpTopic.OPTICAL_SENSOR);
        dictionaryElementHelpTopic.Add(ElementType.LightCurtain, HelpTopic.OPTICAL_SENSOR);
        // Both two-hand element types open the same topic; TwoHandControlAC below has a different
        // one.
        dictionaryElementHelpTopic.Add(ElementType.TwoHandControl, HelpTopic.TWO_HAND_CONTROL);
        dictionaryElementHelpTopic.Add(ElementType.TwoHandController, HelpTopic.TWO_HAND_CONTROL);
        dictionaryElementHelpTopic.Add(ElementType.SafetyMat, HelpTopic.SAFETY_MAT);
        dictionaryElementHelpTopic.Add(ElementType.ProxGuard, HelpTopic.PROTECTIVE_SAFETY_STOP);
        dictionaryElementHelpTopic.Add(ElementType.EDM, HelpTopic.EXTERNAL_DEVICE_MONITORING_EDM);
        dictionaryElementHelpTopic.Add(ElementType.RopePull, HelpTopic.ROPE_CABLE_PULL);
        dictionaryElementHelpTopic.Add(ElementType.EnablingDevice, HelpTopic.ENABLING_DEVICE);
        // EnablingDevice and EnableDevice both map to ENABLING_DEVICE; E_Device maps separately to
        // the block topic.
        dictionaryElementHelpTopic.Add(ElementType.EnableDevice, HelpTopic.ENABLING_DEVICE);
        dictionaryElementHelpTopic.Add(ElementType.MutingSensor, HelpTopic.MUTING_SENSOR);
        dictionaryElementHelpTopic.Add(ElementType.MutingSystem, HelpTopic.MUTING_SENSOR);
        dictionaryElementHelpTopic.Add(ElementType.DynaSwitch, HelpTopic.BYPASS_SWITCH);
        dictionaryElementHelpTopic.Add(ElementType.AVM, HelpTopic.ADJUSTABLE_VALVE_MONITORING_AVM_FUNCTION);
        // EStop and EmergencyStop share the emergency-stop topic.
        dictionaryElementHelpTopic.Add(ElementType.EStop, HelpTopic.EMERGENCY_STOP_PUSH_BUTTONS);
        dictionaryElementHelpTopic.Add(ElementType.EmergencyStop, HelpTopic.EMERGENCY_STOP_PUSH_BUTTONS);
        dictionaryElementHelpTopic.Add(ElementType.SafeGuard, HelpTopic.SAFETY_INPUT_BUS_MONITOR);
        // ISD maps to the ISD inputs topic, whatever the series.
        dictionaryElementHelpTopic.Add(ElementType.ISD, HelpTopic.ISD_INPUTS);
        dictionaryElementHelpTopic.Add(ElementType.CycleInit, HelpTopic.CYCLE_INITIATION_FOR_PRESS_CONTROL_FUNCTION_BLOCK);
        dictionaryElementHelpTopic.Add(ElementType.FootSwitch, HelpTopic.FOOT_SWITCH);
        dictionaryElementHelpTopic.Add(ElementType.MuteSensor, HelpTopic.PRESS_CONTROL_MUTE_SENSOR);
        dictionaryElementHelpTopic.Add(ElementType.TwoHandControlAC, HelpTopic.PRESS_CONTROL_SEQUENTIAL_STOP_SQS_FUNCTION);
        // All vendor input devices share one topic, and their virtual variants share another.
        dictionaryElementHelpTopic.Add(ElementType.KEBA, HelpTopic.NON_SAFETY_INPUT_DEVICES);
        dictionaryElementHelpTopic.Add(ElementType.KUKA, HelpTopic.NON_SAFETY_INPUT_DEVICES);
        dictionaryElementHelpTopic.Add(ElementType.Fanuc, HelpTopic.NON_SAFETY_INPUT_DEVICES);
        dictionaryElementHelpTopic.Add(ElementType.ABB, HelpTopic.NON_SAFETY_INPUT_DEVICES);
        dictionaryElementHelpTopic.Add(ElementType.KEBA_Virtual, HelpTopic.VIRTUAL_NON_SAFETY_INPUT_DEVICES);
        dictionaryElementHelpTopic.Add(ElementType.KUKA_Virtual, HelpTopic.VIRTUAL_NON_SAFETY_INPUT_DEVICES);
        dictionaryElementHelpTopic.Add(ElementType.Fanuc_Virtual, HelpTopic.VIRTUAL_NON_SAFETY_INPUT_DEVICES);
        dictionaryElementHelpTopic.Add(ElementType.ABB_Virtual, HelpTopic.VIRTUAL_NON_SAFETY_INPUT_DEVICES);
        // Every status output variant opens the same topic.
        dictionaryElementHelpTopic.Add(ElementType.TD, HelpTopic.STATUS_OUTPUTS);
        dictionaryElementHelpTopic.Add(ElementType.TMD, HelpTopic.STATUS_OUTPUTS);
        dictionaryElementHelpTopic.Add(ElementType.TM, HelpTopic.STATUS_OUTPUTS);
        dictionaryElementHelpTopic.Add(ElementType.TU, HelpTopic.STATUS_OUTPUTS);
        dictionaryElementHelpTopic.Add(ElementType.OutputDefinition, HelpTopic.STATUS_OUTPUTS);
        dictionaryElementHelpTopic.Add(ElementType.TR, HelpTopic.STATUS_OUTPUTS);
        dictionaryElementHelpTopic.Add(ElementType.TL, HelpTopic.STATUS_OUTPUTS);
        dictionaryElementHelpTopic.Add(ElementType.TA, HelpTopic.STATUS_OUTPUTS);
        dictionaryElementHelpTopic.Add(ElementType.TW, HelpTopic.STATUS_OUTPUTS);
        dictionaryElementHelpTopic.Add(ElementType.TWD, HelpTopic.STATUS_OUTPUTS);
        dictionaryElementHelpTopic.Add(ElementType.UserOutput, HelpTopic.STATUS_OUTPUTS);
        dictionaryElementHelpTopic.Add(ElementType.FieldbusOutput, HelpTopic.STATUS_OUTPUTS);
        dictionaryElementHelpTopic.Add(ElementType.TS, HelpTopic.STATUS_OUTPUTS);
        dictionaryElementHelpTopic.Add(ElementType.TSD, HelpTopic.STATUS_OUTPUTS);
        dictionaryElementHelpTopic.Add(ElementType.TC, HelpTopic.STATUS_OUTPUTS);
        dictionaryElementHelpTopic.Add(ElementType.TCD, HelpTopic.STATUS_OUTPUTS);
        // PCSStatusOutput is kept apart from the status-output group and gets its own
        // press-control topic.
        dictionaryElementHelpTopic.Add(ElementType.PCSStatusOutput, HelpTopic.PRESS_CONTROL_STATUS_OUTPUT_FUNCTIONALITY);
        // These eight block types, from AOI through Test, all open the single logic-blocks topic.
        dictionaryElementHelpTopic.Add(ElementType.AOI, HelpTopic.LOGIC_BLOCKS);
        dictionaryElementHelpTopic.Add(ElementType.NAND, HelpTopic.LOGIC_BLOCKS);
        dictionaryElementHelpTopic.Add(ElementType.OR, HelpTopic.LOGIC_BLOCKS);
        dictionaryElementHelpTopic.Add(ElementType.NOR, HelpTopic.LOGIC_BLOCKS);
        dictionaryElementHelpTopic.Add(ElementType.XOR, HelpTopic.LOGIC_BLOCKS);
        dictionaryElementHelpTopic.Add(ElementType.NOT, HelpTopic.LOGIC_BLOCKS);
        dictionaryElementHelpTopic.Add(ElementType.Compare, HelpTopic.LOGIC_BLOCKS);
        dictionaryElementHelpTopic.Add(ElementType.Test, HelpTopic.LOGIC_BLOCKS);
        // Mutting maps to the bypass block, while MutingB maps to the muting block.
        dictionaryElementHelpTopic.Add(ElementType.Mutting, HelpTopic.BYPASS_BLOCK);
        dictionaryElementHelpTopic.Add(ElementType.E_Device, HelpTopic.ENABLING_DEVICE_BLOCK);
        dictionaryElementHelpTopic.Add(ElementType.LRT, HelpTopic.LATCH_RESET_BLOCK);
        dictionaryElementHelpTopic.Add(ElementType.MutingB, HelpTopic.MUTING_BLOCK);
        // TH maps to a two-hand block topic whose name limits it to certain controller versions;
        // no version check is made here.
        dictionaryElementHelpTopic.Add(ElementType.TH, HelpTopic.TWO_HAND_CONTROL_BLOCK_XS_SC26_FID_4_AND_LATER_AND_SC10_2_FID_2_AND_LATER);
        dictionaryElementHelpTopic.Add(ElementType.DELAY, HelpTopic.DELAY_BLOCK);
        dictionaryElementHelpTopic.Add(ElementType.PrsCtrl, HelpTopic.PRESS_CONTROL);
        dictionaryElementHelpTopic.Add(ElementType.PCDrive, HelpTopic.PRESS_CONTROL_INPUTS_FUNCTION_BLOCK);
        dictionaryElementHelpTopic.Add(ElementType.ModeSelection, HelpTopic.MODE_FUNCTION_BLOCK);
        dictionaryElementHelpTopic.Add(ElementType.OneShot, HelpTopic.ONE_SHOT_BLOCK);
        dictionaryElementHelpTopic.Add(ElementType.OSSD, HelpTopic.SOLID_STATE_SAFETY_OUTPUTS);
        // Entry is needed even though SC10 overrides it: the override only runs for keys present
        // in this table.
        dictionaryElementHelpTopic.Add(ElementType.RNSOutput, HelpTopic.SAFETY_RELAY_OUTPUTS);
        // PID opens the project settings topic.
        dictionaryElementHelpTopic.Add(ElementType.PID, HelpTopic.PROJECT_SETTINGS);
        // AddOn is also overridden for SC10 below, so it must stay in the table for that override
        // to apply.
        dictionaryElementHelpTopic.Add(ElementType.AddOn, HelpTopic.INTERFACE_MODULES);
      }

      // The SC10 overrides sit inside this check, so an element type missing from the table
      // returns the default even when IsSC10 is set.
      if (this.dictionaryElementHelpTopic.ContainsKey(elementType)) {
          // RNSOutput and AddOn go to SC10-specific topics when the SC10 series is active,
          // overriding the table.
          if (elementType == ElementType.RNSOutput && rootVM.IsSC10)
          {
              // RNSOutput on SC10 opens the SC10-2 relay-output topic instead of
              // SAFETY_RELAY_OUTPUTS.
              helpTopic = HelpTopic.SC10_2_SAFETY_RELAY_OUTPUTS;
          }
          else if (elementType == ElementType.AddOn && rootVM.IsSC10)
          {
              // AddOn on SC10 opens the SC10-2 terminal-block topic instead of INTERFACE_MODULES.
              helpTopic = HelpTopic.SC10_2_AUTOMATIC_TERMINAL_OPTIMIZATION_ATO_FEATURE_WITH_EXTERNAL_TERMINAL_BLOCKS_ETB;
          }
          else
          {
              // For every other key, or when IsSC10 is false, the table value is used.
              helpTopic = this.dictionaryElementHelpTopic[elementType];
          }        
      }

      // Element types not in the table fall back to "about this document".
      return helpTopic;
    }
    #endregion
  }
}
