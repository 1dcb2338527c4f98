/*
 * Builds the Modbus table: one ModbusData row for each possible virtual status output slot. The
 * rows are rebuilt from the project on construction and on every ModelUpdatedMessage. LoadData
 * first files the project's virtual status outputs into an array by output number, then walks
 * every slot. An empty slot gets a placeholder row; an occupied one gets its function text and a
 * fault-info flag decided by element type and input selector. The rows replace the collection's
 * contents in one call, and the current selection is cleared by message if it no longer points to
 * an existing output.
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

    public class ModbusVM : IndustrialEthernetBaseVM
    {
        #region Constants and Fields

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Readonly: reloads refill this same instance instead of swapping it, so anything holding
        /// Data keeps seeing the current rows.
        /// </summary>
        private readonly BulkObservableCollection<ModbusData> _ModbusData = new BulkObservableCollection<ModbusData>();

        #endregion

        public ModbusVM(Model.Project project)
            : base(project)
        {
            // Each model update triggers a full LoadData rebuild; rows are never patched
            // individually.
            MessengerInstance.Register<Messages.ModelUpdatedMessage>(this, project_Updated);

            LoadData();
        }

        private void project_Updated(Messages.ModelUpdatedMessage message)
        {
            LoadData();
        }

        #region Public Methods and Operators

        public void LoadData()
        {
            using (EnterTimedSection(_log, "LoadModbusData"))
            {
                // Indexed by output number, so valid numbers run from 0 to
                // MAXIMUM_VIRTUAL_STATUS_OUTPUTS - 1; slots no output claims stay null.
                VirtualStatusOutput[] VSOs = new VirtualStatusOutput[Constants.MAXIMUM_VIRTUAL_STATUS_OUTPUTS];
                List<ModbusData> ModbusData_Items = new List<ModbusData>();

                foreach (VirtualStatusOutput VSO in Project.VirtualStatusOutputs)
                {
                    int VSO_Index = VSO.Properties.VirtualStatusOutputNumber.Value;
                    // A number outside that range throws IndexOutOfRangeException, and when two
                    // outputs share a number, only the one enumerated last is kept.
                    VSOs[VSO_Index] = VSO;
                }

                // Always produces exactly MAXIMUM_VIRTUAL_STATUS_OUTPUTS rows in slot order. For
                // example, if only outputs 0 and 3 exist, rows 0 and 3 get HasItem true and their
                // function text, and every other row keeps the placeholder labels.
                for (int VSO_Index = 0; VSO_Index < Constants.MAXIMUM_VIRTUAL_STATUS_OUTPUTS; VSO_Index++)
                {
                    var item = new ModbusData(
                        this,
                        VSO_Index)
                                   {
                                       Function = ClickToAddLabel,
                                       LabelFunction = UnassignedLabel,
                                       HasItem = false,
                                       ShowFaultInfo = false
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
                            // Checked after the switch so that an input selected from a
                            // VirtualNonSafetyInput switches fault info back off, even for one of
                            // the five types above.
                            if (inputSelector.Value is VirtualNonSafetyInput)
                            {
                                item.ShowFaultInfo = false;
                            }
                        }
                    }

                    ModbusData_Items.Add(item);
                }

                // The whole rebuilt list is handed over in a single call rather than added item by
                // item.
                _ModbusData.CopyFrom(ModbusData_Items);

                // A negative CurrentVSO, or a slot LookupVSOBySlot no longer resolves after the
                // reload, means the selection is stale, so an UnselectItemMessage is sent for the
                // project.
                if (CurrentVSO < 0 || LookupVSOBySlot(CurrentVSO) == null)
                {
                    MessengerInstance.Send(new Messages.UnselectItemMessage(Project));
                }
            }
        }

        #endregion

        #region Properties

        public override KeyTextVM Name
        {
            get
            {
                // A new KeyTextVM is created on every read.
                return new KeyTextVM(TextKey.Protocol_Modbus);
            }
        }

        public Common.Collections.IBulkObservableCollection<ModbusData> Data
        {
            get
            {
                // Hands out the live collection itself, not a read-only view.
                return _ModbusData;
            }
        }

        public IEnumerable<ModbusData> DataPopulated
        {
            get
            {
                // Lazy filter, evaluated again on each enumeration, so it reflects the rows and
                // HasItem values present at that moment.
                return Data.Where(d => d.HasItem);
            }
        }

        #endregion
    }
}
