/*
 * Turns model, device and network values into display text objects whose Translate method yields a
 * string for a given culture. Static From methods choose the source. Enum values go through lookup
 * tables that map each member to a TextKey named by a pattern such as CIRCUITTYPE_{0}. Other
 * values become fixed strings, and some results join a format text with argument texts. Each table
 * is a static field built once when the type is first used; members with no matching key are
 * logged, and asking for them later throws. StringTextVM holds literal text that is the same in
 * every culture and compares equal by that text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalaSoft.MvvmLight;
using log4net;
using CALVAVO.Device;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.CheckList;
using CALVAVO.Model.FunctionBlock;
using CALVAVO.Model.Functional;
using CALVAVO.Model.Property;
using CALVAVO.Model.Query;
using CALVAVO.Model.Services;
using CALVAVO.Model.Terminals;
using CALVAVO.Networking;
using ModuleDescriptor = CALVAVO.Device.ModuleDescriptor;
using CALVAVO.ViewModel.Communication;

namespace CALVAVO.ViewModel.Text
{
    /// <summary>
    /// Base of every display text. Subclasses decide how Translate produces the string, and the ==
    /// operator below defers to their Equals.
    /// </summary>
    public abstract class TextVM : ViewModelBase
    {
        /// <summary>
        /// Returns the text for the given culture; the literal subclass in this file ignores the
        /// culture.
        /// </summary>
        public abstract string Translate(CultureInfo culture);

        /// <summary>
        /// Gives the same result as FromTextKey: a text resolved from the given key.
        /// </summary>
        public static TextVM Create(TextKey textKey)
        {
            return new KeyTextVM(textKey);
        }

        /// <summary>
        /// The check runs on the trimmed English translation, so a text that already ends in a
        /// colon there is returned as is and is not wrapped twice. Otherwise the text becomes the
        /// argument of the shared {0}: format. Because Trim runs first, an English form ending in a
        /// colon followed by spaces also counts as already ending in a colon.
        /// </summary>
        public TextVM AppendColon()
        {
            return Translate(TextVM._englishCulture).Trim().EndsWith(":") ? this : new FormatTextVM(TextVM._colonFormatTextVM, this);
        }

        /// <summary>
        /// The page number is the page's position in the project's functional page list plus one,
        /// so the first page shows as 1; a page not in the list gets IndexOf's -1 and shows as 0.
        /// ShortMedLong012 values 0 and 1 both select the short format, while 2 and any other value
        /// select the full one.
        /// </summary>
        public static TextVM FromFunctionalPage(Page page, int ShortMedLong012 = 2)
        {
            int num = page.Project.FunctionalPages.IndexOf(page) + 1;
            return new FormatTextVM(ShortMedLong012 == 0 || ShortMedLong012 == 1 ? new KeyTextVM(TextKey.COMMON_PAGE_FORMAT_SHORT) : new KeyTextVM(TextKey.COMMON_PAGE_FORMAT), new TextVM[1] { new StringTextVM(num.ToString()) });
        }

        public static TextVM FromCultureInfo(CultureInfo culture)
        {
            // The culture name is upper-cased with invariant rules and used as a literal, so it is
            // not localized; zh-HK is reported as ZH-TW, while de-DE, for example, becomes DE-DE.
            var cultureName = culture.Name.ToUpperInvariant();

            if (cultureName == "ZH-HK")
                cultureName = "ZH-TW";

            return new StringTextVM(cultureName);
        }

        public static TextVM FromTextKey(TextKey textKey)
        {
            return new KeyTextVM(textKey);
        }

        /// <summary>
        /// Shows the full name of the element reached through Node.Owner.Parent; each of these
        /// links must be non-null or the access throws.
        /// </summary>
        public static TextVM FromInputNodeSource(Model.Property.InputNode.Source source)
        {
            return new StringTextVM(source.Node.Owner.Parent.FullName);
        }

        /// <summary>
        /// Unlike FromInputTrackingGroupType below, this uses the INPUTTRACKINGGROUPTYPE_ keys and
        /// maps any value outside the three listed groups to the UNKNOWN key instead of its name.
        /// </summary>
        public static TextVM FromInputTrackingGroup(InputTrackingGroupType group)
        {
            switch (group)
            {
                case InputTrackingGroupType.Circuits:

                    return new KeyTextVM(TextKey.INPUTTRACKINGGROUPTYPE_CIRCUITS);
                case InputTrackingGroupType.PPS:

                    return new KeyTextVM(TextKey.INPUTTRACKINGGROUPTYPE_PPS);
                case InputTrackingGroupType.ISD:

                    return new KeyTextVM(TextKey.INPUTTRACKINGGROUPTYPE_ISD);
                default:

                    return new KeyTextVM(TextKey.INPUTTRACKINGGROUPTYPE_UNKNOWN);
            }
        }

        /// <summary>
        /// Like every table-based From method here, this throws ArgumentException when the value
        /// found no matching TextKey while its table was built.
        /// </summary>
        public static TextVM FromOutputDelayType(DelayType outputDelayType)
        {
            return new KeyTextVM(TextVM._outputDelayTypeMap[outputDelayType]);
        }

        public static TextVM FromOneShotType(OneShotType oneShotType)
        {
            return new KeyTextVM(TextVM._oneShotModeTypeMap[oneShotType]);
        }

        public static TextVM FromMutingModeType(MutingModeType mutingModeType)
        {
            return new KeyTextVM(TextVM._mutingModeTypeMap[mutingModeType]);
        }

        public static TextVM FromIsdNodeType(IsdNodeType isdNodeType)
        {
            return new KeyTextVM(TextVM._isdNodeTypeMap[isdNodeType]);
        }

        public static TextVM FromBypassOverrideModeType(BypassOverrideModeType bypassOverrideModeType)
        {
            return new KeyTextVM(TextVM._bypassOverrideModeTypeMap[bypassOverrideModeType]);
        }

        public static TextVM FromManualResetOptionType(ManualResetOptionType option)
        {
            return new KeyTextVM(TextVM._manualResetOptionMap[option]);
        }

        public static TextVM FromCircuitType(CircuitType circuitType)
        {
            // TwoNoNcSsd is shown with the label of OneCSsd. Every other circuit type is shown
            // with its own CIRCUITTYPE_ key.
            return circuitType == CircuitType.TwoNoNcSsd ? new KeyTextVM(TextVM._circuitTypeMap[CircuitType.OneCSsd]) :
                  new KeyTextVM(TextVM._circuitTypeMap[circuitType]);
        }

        public static TextVM FromPropertyType(PropertyType propertyType)
        {
            return new KeyTextVM(TextVM._propertyTypeMap[propertyType]);
        }

        /// <summary>
        /// Returns short initials by testing the node's runtime type in a fixed order, and the
        /// first matching test wins. Four kinds change when the node's owner sits in a
        /// PressControl: secondary output S becomes D, ESRP ES becomes NM Safety, primary output P
        /// becomes U, and THC TC becomes GO. A null owner counts as not in a PressControl, and a
        /// node matching no test yields an empty string.
        /// </summary>
        public static TextVM FunctionalConnectionToInitials(Node fc, bool unusedParam)
        {
            string s = null;
            if (fc is InputNodePrimary)
                s = "IN";
            else if (fc is OutputNodeSecondary)
                s = !(fc.Owner != null && fc.Owner.Parent is PressControl) ? "S" : "D";
            else if (fc is InputNodeAVM)
                s = "AVM";
            else if (fc is InputNodeBypass)
                s = "BP";
            else if (fc is InputNodeCancelDelay)
                s = "CD";
            else if (fc is InputNodeEDM)
                s = "EDM";
            else if (fc is InputNodeEnablingDevice)
                s = "ED";
            else if (fc is InputNodeESRP)
                s = !(fc.Owner != null && fc.Owner.Parent is PressControl) ? "ES" : "NM Safety";
            else if (fc is InputNodeFaultReset)
                s = "FR";
            else if (fc is InputNodeJog)
                s = "JOG";
            else if (fc is InputNodeLatchReset)
                s = "LR";
            else if (fc is InputNodeMuteEnable)
                s = "ME";
            else if (fc is InputNodeMutePair1)
                s = "MP1";
            else if (fc is InputNodeMutePair2)
                s = "MP2";
            else if (fc is OutputNodePrimary)
                s = !(fc.Owner != null && fc.Owner.Parent is PressControl) ? "P" : "U";
            else if (fc is InputNodeReset)
                s = "RST";
            else if (fc is InputNodeResetEnable)
                s = "RE";
            else if (fc is InputNodeSet)
                s = "SET";
            else if (fc is InputNodeTHC)
                s = !(fc.Owner != null && fc.Owner.Parent is PressControl) ? "TC" : "GO";
            else if (fc is InputNodePressControlTOS)
                s = "TOS";
            else if (fc is InputNodePressControlBOS)
                s = "BOS";
            else if (fc is InputNodePressControlMode)
                s = "Mode";
            else if (fc is InputNodeModeRun)
                s = "Run";
            else if (fc is InputNodeModeInchUp)
                s = "Inch Up";
            else if (fc is InputNodeModeInchDown)
                s = "Inch Down";
            else if (fc is InputNodePressControlInputs)
                s = "PCI";
            else if (fc is InputNodePressControlPIP)
                s = "PIP";
            else if (fc is InputNodePressControlSQS)
                s = "SQS";
            else if (fc is InputNodePressControlMutableSafety)
                s = "M Safety";
            else if (fc is InputNodePressControlFootPedal)
                s = "Ft Switch";
            else if (fc is InputNodePressControlPressure)
                s = "PRS";
            else if (fc is InputNodePressControlMuteSensor)
                s = "M Sensor";
            else if (fc is OutputNodeUp)
                s = "U";
            else if (fc is OutputNodeDown)
                s = "D";
            else if (fc is OutputNodeHigh)
                s = "H";
            else if (fc is OutputNodeLow)
                s = "L";
            else
                s = "";
            // The result is a StringTextVM, so the initials stay the same in every culture.
            return new StringTextVM(s);
        }

        public static TextVM FromCategoryType(CategoryType categoryType)
        {
            return new KeyTextVM(TextVM._categoryTypeMap[categoryType]);
        }

        /// <summary>
        /// The plural key is used only when requested and when the plural table has an entry, that
        /// is, when a CATEGORYTYPE_{0}_PLURAL TextKey existed for that category. Otherwise the
        /// singular text is returned, and that lookup throws if the singular key is missing too.
        /// </summary>
        public static TextVM FromCategoryTypePlural(CategoryType categoryType, bool usePlural)
        {
            return usePlural && TextVM._categoryTypePluralMap.ContainsKey(categoryType) ? new KeyTextVM(TextVM._categoryTypePluralMap[categoryType]) : TextVM.FromCategoryType(categoryType);
        }

        public static TextVM FromElementType(ElementType elementType)
        {
            return new KeyTextVM(TextVM._elementTypeMap[elementType]);
        }

        public static TextVM FromPowerUpType(PowerUpType powerUpType)
        {
            return new KeyTextVM(TextVM._powerUpTypeMap[powerUpType]);
        }

        /// <summary>
        /// No table is used here: the enum name is wrapped in ?? on both sides, so a member called
        /// Name gives ??Name??, and the text is the same in every culture.
        /// </summary>
        public static TextVM FromAdvancedErrorCodeType(GaldeNo.FaultLogRecord.AdvancedErrorCodeType errorCode)
        {
            string str = "??";
            return new StringTextVM(string.Format("{0}{1}{0}", str, errorCode.ToString()));
        }

        public static TextVM FromGeneralErrorCodeType(GaldeNo.FaultLogRecord.GeneralErrorCodeType errorCode)
        {
            return new KeyTextVM(TextVM._generalErrorCodeTypeMap[errorCode]);
        }

        public static TextVM FromSimultaneityType(SimultaneityType value)
        {
            return new KeyTextVM(TextVM._simultaneityTypeMap[value]);
        }

        public static TextVM FromConnectionErrorType(ConnectionErrorType value)
        {
            return new KeyTextVM(TextVM._connectionErrorTypeMap[value]);
        }

        public static TextVM FromLinkOptionType(LinkOptionType value)
        {
            return new KeyTextVM(TextVM._linkOptionTypeMap[value]);
        }

        /// <summary>
        /// These keys end in _FORMAT and serve as format texts; FromBuildEntry passes them the
        /// element's full name as the argument.
        /// </summary>
        public static TextVM FromBuildMessageType(CheckListMessageType value)
        {
            return new KeyTextVM(TextVM._buildMessageTypeFormatMap[value]);
        }

        public static TextVM FromSignalConventionType(SignalConventionType value)
        {
            return new KeyTextVM(TextVM._SignalConventionTypeMap[value]);
        }

        public static TextVM FromFlashingRateType(FlashingRateType value)
        {
            return new KeyTextVM(TextVM._FlashingRateTypeMap[value]);
        }

        public static TextVM FromInputClassType(InputClassType value)
        {
            return new KeyTextVM(TextVM._InputClassTypeMap[value]);
        }

        public static TextVM FromOffCauseType(OffCauseType value)
        {
            return new KeyTextVM(TextVM._offCauseTypeMap[value]);
        }

        public static TextVM FromOutputControlType(OutputControlType value)
        {
            return new KeyTextVM(TextVM._outputControlTypeMap[value]);
        }

        public static TextVM FromOffDelayCancelType(OffDelayCancelType value)
        {
            return new KeyTextVM(TextVM._offDelayCancelTypeMap[value]);
        }

        public static TextVM FromOneShotCancelType(OneShotCancelType value)
        {
            return new KeyTextVM(TextVM._oneShotCancelTypeMap[value]);
        }

        public static TextVM FromOffDelayEndLogicType(OffDelayEndLogicType value)
        {
            return new KeyTextVM(TextVM._offDelayEndLogicTypeMap[value]);
        }

        public static TextVM FromServiceType(ServiceType value)
        {
            return new KeyTextVM(TextVM._serviceTypeMap[value]);
        }

        /// <summary>
        /// A NamedService supplies its own DisplayText, and any other service is labelled by its
        /// ServiceType through the service table. A null service fails on the ServiceType access.
        /// </summary>
        public static TextVM FromService(BaseService baseService)
        {
            return !(baseService is NamedService) ? TextVM.FromServiceType(baseService.ServiceType) : (baseService as NamedService).DisplayText;
        }

        /// <summary>
        /// Success codes and the result codes below are shown by their enum names and are not
        /// translated.
        /// </summary>
        public static TextVM FromGaldeNoSuccessCodeType(GaldeNo.SuccessCodeType value)
        {
            return new StringTextVM(value.ToString());
        }

        public static TextVM FromGaldeNoResultCode(GaldeNo.ResultCode value)
        {
            return new StringTextVM(value.ToString());
        }

        public static TextVM FromControlMode(GaldeNo.ControlModeType controlMode)
        {
            return new KeyTextVM(TextVM._controlModeTypeMap[controlMode]);
        }

        public static TextVM FromTrackerState(TrackerStateType value)
        {
            return new KeyTextVM(TextVM._trackerStateTypeMap[value]);
        }

        public static TextVM FromTimeSpan(TimeSpan value)
        {
            return new TimeSpanTextVM(value, false);
        }

        /// <summary>
        /// The M{0}:{1} format takes the module index and the descriptor's TextID, so index 3 with
        /// TextID XS8si reads M3:XS8si.
        /// </summary>
        public static TextVM FromModuleInformation(ModuleInformation moduleInformation)
        {
            return new FormatTextVM(new StringTextVM("M{0}:{1}"), new TextVM[2] { new StringTextVM(moduleInformation.ModuleIndex.ToString()), FromModelType(moduleInformation.ModuleDescriptor) });
        }

        /// <summary>
        /// TextID is shown as a literal and is not resolved as a TextKey.
        /// </summary>
        public static TextVM FromModelType(ModuleDescriptor moduleDescriptor)
        {
            return new StringTextVM(moduleDescriptor.TextID);
        }

        public static TextVM FromElementDescriptor(ElementDescriptor descriptor)
        {
            return TextVM.FromElementType(descriptor.ElementType);
        }

        public static TextVM FromBuildEntry(Entry buildEntry)
        {
            // CONFIGURATION_EMPTY is replaced by BUILD_ISNOTEXPANDABLE only when the first module
            // has an IsExpandable property and that property is false. The project must therefore
            // have at least one module. In every other case the message format gets the element's
            // full name, or "" when the entry has no element.
            return buildEntry.MessageType == CheckListMessageType.CONFIGURATION_EMPTY && buildEntry.Project.Modules[0].Properties.IsExpandable != null && !buildEntry.Project.Modules[0].Properties.IsExpandable.Value ? new KeyTextVM(TextKey.BUILD_ISNOTEXPANDABLE) : (TextVM)new FormatTextVM(TextVM.FromBuildMessageType(buildEntry.MessageType), new StringTextVM(buildEntry.Element == null ? "" : buildEntry.Element.FullName));
        }

        /// <summary>
        /// Uses the INPUT_TRACKING_GROUP_ keys, a separate set from FromInputTrackingGroup's, and
        /// falls back to the raw enum name for any other group.
        /// </summary>
        public static TextVM FromInputTrackingGroupType(InputTrackingGroupType inputTrackingGroupType)
        {
            switch (inputTrackingGroupType)
            {
                case InputTrackingGroupType.Circuits:
                    return new KeyTextVM(TextKey.INPUT_TRACKING_GROUP_CIRCUITS);
                case InputTrackingGroupType.PPS:
                    return new KeyTextVM(TextKey.INPUT_TRACKING_GROUP_PPS);
                case InputTrackingGroupType.ISD:
                    return new KeyTextVM(TextKey.INPUT_TRACKING_GROUP_ISD);
                default:
                    return new StringTextVM(inputTrackingGroupType.ToString());
            }
        }

        public static TextVM FromIPAddress(IPv4Address ipAddress)
        {
            return new StringTextVM(ipAddress.Text);
        }

        /// <summary>
        /// Each of the six bytes is written as two upper-case hex digits joined by colons, so a
        /// first byte of 10 appears as 0A.
        /// </summary>
        public static TextVM FromMacAddress(MACAddress macAddress)
        {
            return new StringTextVM(string.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}", macAddress.Byte0, macAddress.Byte1, macAddress.Byte2, macAddress.Byte3, macAddress.Byte4, macAddress.Byte5));
        }

        /// <summary>
        /// Returns null for any category other than the four handled here, so callers must check
        /// the result. For status outputs the count shown is the smaller of two numbers: the
        /// project's remaining status outputs and the available Convertible_SSO terminals found by
        /// the terminal query for the module. For example, 5 remaining with 3 free terminals shows
        /// 3. Local and global function blocks share one project-wide total.
        /// </summary>
        public static TextVM FromCategoryNRemaining(CategoryType itemCategory, Model.Project project, Module module = null)
        {
            switch (itemCategory)
            {
                case CategoryType.Status_Output:

                    var remainingTerminals = project.TotalRemainingStatusOutputs;

                    var remainingFreeTerminals = project.QueryAvailableTerminals(module, CircuitPin.Convertible_SSO, null)
                        .Where((Result<Terminal> t) => t.IsAvailable)
                        .Count();

                    return new FormatTextVM(new KeyTextVM(TextKey.COMMON_REMAINING_TERMINALS_FORMAT), new TextVM[1] { new StringTextVM(Math.Min(remainingTerminals, remainingFreeTerminals).ToString()) });
                case CategoryType.VirtualStatus_Output:

                    return new FormatTextVM(new KeyTextVM(TextKey.COMMON_REMAINING_VIRTUAL_STATUS_OUTPUTS_FORMAT), new TextVM[1] { new StringTextVM(project.TotalRemainingVirtualStatusOutputs.ToString()) });
                case CategoryType.FunctionBlock:
                case CategoryType.FunctionBlock_Global:

                    return new FormatTextVM(new KeyTextVM(TextKey.COMMON_REMAINING_FUNCTION_BLOCKS_FORMAT), new TextVM[1] { new StringTextVM(project.TotalRemainingFunctionBlocks.ToString()) });
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps each listed module type to a fixed model name that is not translated, and a type
        /// not listed leaves the text empty. Each listed _SG04 type gets an SC26- name, while each
        /// plain SC26_2 variant gets a CALVAVO- name.
        /// </summary>
        public static TextVM FromModuleType(ModuleType m)
        {
            string str = string.Empty;
            switch (m)
            {
                case ModuleType.SC26_2de:

                    str = "CALVAVO-2de";
                    break;
                case ModuleType.SC26_2ISDd:

                    str = "CALVAVO-ISDd";
                    break;
                case ModuleType.SCeCAT:

                    str = "XSeCAT";
                    break;
                case ModuleType.SC26_2:

                    str = "CALVAVO-2";
                    break;
                case ModuleType.SC26_2_SG04:

                    str = "SC26-2";
                    break;
                case ModuleType.SC26_2de_SG04:

                    str = "SC26-2de";
                    break;
                case ModuleType.SC26_2e_SG04:

                    str = "SC26-2e";
                    break;
                case ModuleType.SC26_2d_SG04:

                    str = "SC26-2d";
                    break;
                case ModuleType.SC26_2e:

                    str = "CALVAVO-2e";
                    break;
                case ModuleType.SC26_2evm_SG04:

                    str = "SC26-2evm";
                    break;
                case ModuleType.SC26_2d:

                    str = "CALVAVO-2d";
                    break;
                case ModuleType.XS8ni:

                    str = "XS8ni";
                    break;
                case ModuleType.XS8si:

                    str = "XS8si";
                    break;
                case ModuleType.XS16si:

                    str = "XS16si";
                    break;
                case ModuleType.XS2so:

                    str = "XS2so";
                    break;
                case ModuleType.XS4so:

                    str = "XS4so";
                    break;
                case ModuleType.XS2ro:

                    str = "XS2ro";
                    break;
                case ModuleType.XS1ro:

                    str = "XS1ro";
                    break;
                case ModuleType.SC10_2roe:

                    str = "SC10-2roe";
                    break;
                case ModuleType.SC10_2ro:

                    str = "SC10-2ro";
                    break;
            }
            return new StringTextVM(str);
        }

        /// <summary>
        /// Reference-equal operands, including two nulls, are equal, and a single null operand is
        /// unequal. Otherwise the left operand's virtual Equals decides, so a StringTextVM compared
        /// through TextVM variables still compares by text. The casts to object keep these checks
        /// from calling this operator again.
        /// </summary>
        public static bool operator ==(TextVM a, TextVM b)
        {
            if ((object)a == (object)b)
                return true;
            if ((object)a == null || (object)b == null)
                return false;
            return ((object)a).Equals(b as object);
        }

        public static bool operator !=(TextVM a, TextVM b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Protected, so only subclasses create instances; other code obtains texts through the
        /// static From methods.
        /// </summary>
        protected TextVM()
        {
        }

        /// <summary>
        /// A fixed English culture lets AppendColon test for an existing colon the same way
        /// whatever the current UI culture is.
        /// </summary>
        private static readonly CultureInfo _englishCulture = new CultureInfo("en");
        /// <summary>
        /// Shared format text that AppendColon wraps around texts lacking a trailing colon.
        /// </summary>
        private static readonly StringTextVM _colonFormatTextVM = new StringTextVM("{0}:");
        /// <summary>
        /// Each table below is built once during type initialization from its enum and key pattern.
        /// Members with no matching TextKey are only logged, and looking them up later throws.
        /// </summary>
        private static readonly TextVM.EnumMap<DelayType> _outputDelayTypeMap = new TextVM.EnumMap<DelayType>("OUTPUTDELAYTYPE_{0}");
        private static readonly TextVM.EnumMap<OneShotType> _oneShotModeTypeMap = new TextVM.EnumMap<OneShotType>("ONESHOTMODETYPE_{0}");
        private static readonly TextVM.EnumMap<MutingModeType> _mutingModeTypeMap = new TextVM.EnumMap<MutingModeType>("MUTINGMODETYPE_{0}");
        private static readonly TextVM.EnumMap<IsdNodeType> _isdNodeTypeMap = new TextVM.EnumMap<IsdNodeType>("ISDNODETYPE_{0}");
        private static readonly TextVM.EnumMap<BypassOverrideModeType> _bypassOverrideModeTypeMap = new TextVM.EnumMap<BypassOverrideModeType>("BYPASSOVERRIDEMODETYPE_{0}");
        private static readonly TextVM.EnumMap<ManualResetOptionType> _manualResetOptionMap = new TextVM.EnumMap<ManualResetOptionType>("MANUALRESETOPTION_{0}");
        private static readonly TextVM.EnumMap<CircuitType> _circuitTypeMap = new TextVM.EnumMap<CircuitType>("CIRCUITTYPE_{0}");
        private static readonly TextVM.EnumMap<PropertyType> _propertyTypeMap = new TextVM.EnumMap<PropertyType>("PROPERTYTYPE_{0}");
        private static readonly TextVM.EnumMap<CategoryType> _categoryTypeMap = new TextVM.EnumMap<CategoryType>("CATEGORYTYPE_{0}");
        /// <summary>
        /// Plural keys need not exist for every category, which is why FromCategoryTypePlural
        /// checks ContainsKey before using this table.
        /// </summary>
        private static readonly TextVM.EnumMap<CategoryType> _categoryTypePluralMap = new TextVM.EnumMap<CategoryType>("CATEGORYTYPE_{0}_PLURAL");
        private static readonly TextVM.EnumMap<ElementType> _elementTypeMap = new TextVM.EnumMap<ElementType>("ELEMENTTYPE_{0}");
        private static readonly TextVM.EnumMap<PowerUpType> _powerUpTypeMap = new TextVM.EnumMap<PowerUpType>("POWERUPTYPE_{0}");
        private static readonly TextVM.EnumMap<GaldeNo.FaultLogRecord.GeneralErrorCodeType> _generalErrorCodeTypeMap = new TextVM.EnumMap<GaldeNo.FaultLogRecord.GeneralErrorCodeType>("GENERALERRORCODETYPE_{0}");
        private static readonly TextVM.EnumMap<SimultaneityType> _simultaneityTypeMap = new TextVM.EnumMap<SimultaneityType>("SIMULTANEITYTYPE_{0}");
        private static readonly TextVM.EnumMap<ConnectionErrorType> _connectionErrorTypeMap = new TextVM.EnumMap<ConnectionErrorType>("CONNECTIONERRORTYPE_{0}");
        private static readonly TextVM.EnumMap<LinkOptionType> _linkOptionTypeMap = new TextVM.EnumMap<LinkOptionType>("LINKOPTIONTYPE_{0}");
        private static readonly TextVM.EnumMap<CheckListMessageType> _buildMessageTypeFormatMap = new TextVM.EnumMap<CheckListMessageType>("CHECKLISTMESSAGETYPE_{0}_FORMAT");
        private static readonly TextVM.EnumMap<SignalConventionType> _SignalConventionTypeMap = new TextVM.EnumMap<SignalConventionType>("SIGNALCONVENTIONTYPE_{0}");
        private static readonly TextVM.EnumMap<FlashingRateType> _FlashingRateTypeMap = new TextVM.EnumMap<FlashingRateType>("FLASHINGRATETYPE_{0}");
        private static readonly TextVM.EnumMap<InputClassType> _InputClassTypeMap = new TextVM.EnumMap<InputClassType>("INPUTCLASSTYPE_{0}");
        private static readonly TextVM.EnumMap<OffCauseType> _offCauseTypeMap = new TextVM.EnumMap<OffCauseType>("OFFCAUSETYPE_{0}");
        private static readonly TextVM.EnumMap<OutputControlType> _outputControlTypeMap = new TextVM.EnumMap<OutputControlType>("OUTPUTCONTROLTYPE_{0}");
        private static readonly TextVM.EnumMap<OffDelayCancelType> _offDelayCancelTypeMap = new TextVM.EnumMap<OffDelayCancelType>("OFFDELAYCANCELTYPE_{0}");
        private static readonly TextVM.EnumMap<OneShotCancelType> _oneShotCancelTypeMap = new TextVM.EnumMap<OneShotCancelType>("ONESHOTCANCELTYPE_{0}");
        private static readonly TextVM.EnumMap<OffDelayEndLogicType> _offDelayEndLogicTypeMap = new TextVM.EnumMap<OffDelayEndLogicType>("OFFDELAYENDLOGICTYPE_{0}");
        private static readonly TextVM.EnumMap<ServiceType> _serviceTypeMap = new TextVM.EnumMap<ServiceType>("SERVICETYPE_{0}");
        private static readonly TextVM.EnumMap<GaldeNo.ControlModeType> _controlModeTypeMap = new TextVM.EnumMap<GaldeNo.ControlModeType>("CONTROLMODETYPE_{0}");
        private static readonly TextVM.EnumMap<TrackerStateType> _trackerStateTypeMap = new TextVM.EnumMap<TrackerStateType>("TRACKERSTATETYPE_{0}");

        /// <summary>
        /// Maps each member of an enum to the TextKey whose name is the member's name placed into a
        /// format pattern.
        /// </summary>
        private class EnumMap<EType>
        {
            private static readonly ILog _log = LogManager.GetLogger(typeof(TextVM.EnumMap<EType>));
            private readonly Dictionary<EType, TextKey> _dic;

            /// <summary>
            /// For each enum value, the name is put into the pattern and parsed as a TextKey with
            /// case ignored. For CircuitType.OneCSsd and CIRCUITTYPE_{0}, the key sought is
            /// CIRCUITTYPE_OneCSsd, which also matches CIRCUITTYPE_ONECSSD. A failed parse leaves
            /// the value out of the table and writes an error entry when error logging is enabled.
            /// </summary>
            public EnumMap(string enumFormatString)
            {
                this._dic = new Dictionary<EType, TextKey>();
                foreach (EType type in Enum.GetValues(typeof(EType)).OfType<EType>())
                {
                    string name = Enum.GetName(typeof(EType), type);
                    string s = string.Format(enumFormatString, name);
                    TextKey result;
                    if (Enum.TryParse<TextKey>(s, true, out result))
                        this._dic.Add(type, result);
                    else if (TextVM.EnumMap<EType>._log.IsErrorEnabled)
                        TextVM.EnumMap<EType>._log.ErrorFormat("expected TextKey: \"{0}\" for Enum:{1}.{2}", s, typeof(EType).Name, type.ToString());
                }
            }

            /// <summary>
            /// Lets callers test for an entry without triggering the exception the indexer throws.
            /// </summary>
            public bool ContainsKey(EType enumVal) => this._dic.ContainsKey(enumVal);

            /// <summary>
            /// Throws ArgumentException naming the value when the constructor found no key for it,
            /// instead of returning a default key.
            /// </summary>
            public TextKey this[EType enumVal]
            {
                get
                {
                    if (this._dic.ContainsKey(enumVal))
                        return this._dic[enumVal];
                    throw new ArgumentException(string.Format("Cannot find TextKey for {0}", enumVal.ToString()));
                }
            }
        }
    }

    /// <summary>
    /// A literal text that returns the same string for every culture and compares equal by that
    /// string.
    /// </summary>
    public class StringTextVM : TextVM
    {
        private readonly string _text;

        public StringTextVM(string text) => this._text = text;

        public override string Translate(CultureInfo culture) => this._text;

        /// <summary>
        /// Goes through Translate with the current culture, which here returns the stored text
        /// unchanged.
        /// </summary>
        public override string ToString() => this.Translate(CultureInfo.CurrentCulture);

        /// <summary>
        /// Compares the stored strings with string equality, which is ordinal and case-sensitive;
        /// two nulls are equal and a single null is not.
        /// </summary>
        public static bool operator ==(StringTextVM a, StringTextVM b)
        {
            if ((object)a == (object)b)
                return true;
            return (object)a != null && (object)b != null && a._text == b._text;
        }

        public static bool operator !=(StringTextVM a, StringTextVM b) => !(a == b);

        /// <summary>
        /// Requires exactly the same runtime type, so a subclass instance with the same text is not
        /// equal; after that the text is compared through the operator above.
        /// </summary>
        public override bool Equals(object obj) => obj is StringTextVM stringTextVm && (!(this.GetType() != stringTextVm.GetType()) && this == stringTextVm);

        /// <summary>
        /// Combines a fixed seed with the text's hash in an unchecked context, so overflow wraps
        /// instead of throwing; equal texts give equal hashes, matching Equals.
        /// </summary>
        public override int GetHashCode() => unchecked (8845 * 23 + this._text.GetHashCode());
    }
}
