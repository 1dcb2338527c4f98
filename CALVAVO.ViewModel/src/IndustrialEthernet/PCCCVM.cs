/*
 * Builds the PCCC table: one PCCCData row for each possible virtual status output slot. The rows
 * are rebuilt from the project on construction and after every ModelUpdatedMessage. LoadData files
 * the project's outputs into an array by output number, then walks each slot. It creates a
 * placeholder row for an empty slot, and for an occupied one a row with its function text and a
 * fault-info flag decided by element type and input selector. The finished list replaces the
 * collection's contents in one call. Callers read the rows through a read-only view or the
 * populated-only filter.
 */
namespace CALVAVO.ViewModel.IndustrialEthernet
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using log4net;
    using CALVAVO.Common.Collections;
    using CALVAVO.Language;
    using CALVAVO.Model;
    using CALVAVO.Model.Element;
    using CALVAVO.ViewModel.Text;

    public class PCCCVM : IndustrialEthernetBaseVM
    {
        #region Fields

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Readonly: every reload refills this one instance, so views obtained from Data keep
        /// tracking the current rows.
        /// </summary>
        private readonly BulkObservableCollection<PCCCData> _Data = new BulkObservableCollection<PCCCData>();

        #endregion

        #region Constructors

        public PCCCVM(Model.Project project)
            : base(project)
        {
            // Every model update reruns LoadData, rebuilding all rows from the project.
            MessengerInstance.Register<Messages.ModelUpdatedMessage>(this, project_Updated);

            LoadData();
        }

        private void project_Updated(Messages.ModelUpdatedMessage message)
        {
            LoadData();
        }

        #endregion

        #region Properties

        public override KeyTextVM Name
        {
            get
            {
                return new KeyTextVM(TextKey.Protocol_PCCC);
            }
        }

        #endregion

        #region Public Methods and Operators

        public void LoadData()
        {
            using (EnterTimedSection(_log, "LoadPCCCData"))
            {
                // One entry per output number, so numbers must lie in 0 to
                // MAXIMUM_VIRTUAL_STATUS_OUTPUTS - 1; unclaimed entries stay null.
                VirtualStatusOutput[] VSOs = new VirtualStatusOutput[Constants.MAXIMUM_VIRTUAL_STATUS_OUTPUTS];
                List<PCCCData> PCCCData_Items = new List<PCCCData>();

                foreach (VirtualStatusOutput VSO in Project.VirtualStatusOutputs)
                {
                    int VSO_Index = VSO.Properties.VirtualStatusOutputNumber.Value;
                    // An out-of-range number throws IndexOutOfRangeException, and a duplicated
                    // number keeps only the output enumerated last.
                    VSOs[VSO_Index] = VSO;
                }

                // Always yields MAXIMUM_VIRTUAL_STATUS_OUTPUTS rows in slot order. For example,
                // with outputs 1 and 2 only, those two rows get HasItem true and function text,
                // and all others keep the placeholder labels.
                for (int VSO_Index = 0; VSO_Index < Constants.MAXIMUM_VIRTUAL_STATUS_OUTPUTS; VSO_Index++)
                {
                    var item = new PCCCData(
                        this,
                        VSO_Index)
                                   {
                                       Function = ClickToAddLabel,
                                       LabelFunction = UnassignedLabel,
                                       HasItem = false
                                   };

                    // finally add the VSO to the collection.
                    VirtualStatusOutput virtualstatusoutput = VSOs[VSO_Index];
                    if (virtualstatusoutput != null)
                    {
                        item.HasItem = true;
                        var functionString = GetFunctionString(virtualstatusoutput);
                        item.Function = functionString;
                        item.LabelFunction = functionString;

                        // fault information only allowed for safety digital read, input, pulse test input, OSSD or unknown numeric I/O
                        switch (virtualstatusoutput.Type)
                        {
                            case ElementType.SafetyDigitalRead:
                            case ElementType.IndependentInput:
                            case ElementType.PulseTestInput:
                            case ElementType.OSSD:
                            case ElementType.UnknownNumericIO:
                                {
                                    item.ShowFaultInfo = true;
                                    break;
                                }
                        }

                        var inputSelector = virtualstatusoutput.Properties.InputSelector;
                        if (inputSelector != null)
                        {
                            // Runs after the switch so that an input selected from a
                            // VirtualNonSafetyInput clears fault info, even for one of the five
                            // types above.
                            if (inputSelector.Value is VirtualNonSafetyInput)
                            {
                                item.ShowFaultInfo = false;
                            }
                        }
                    }

                    PCCCData_Items.Add(item);
                }

                // The full list is passed in a single CopyFrom call instead of item-by-item adds.
                _Data.CopyFrom(PCCCData_Items);
            }
        }

        public ReadOnlyBulkObservableCollection<PCCCData> Data
        {
            get
            {
                // Calls AsReadOnly on each read, so callers cannot add or remove rows themselves.
                return _Data.AsReadOnly();
            }
        }

        public IEnumerable<PCCCData> DataPopulated
        {
            get
            {
                // Lazily filtered, so each enumeration sees the rows and HasItem values present at
                // that time.
                return Data.Where(d => d.HasItem);
            }
        }

        #endregion
    }
}
