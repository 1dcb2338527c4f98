/*
 * Builds the row lists for a printed summary of the project's ISD input chains, with one list per
 * channel. Each channel is flagged visible only when it has rows. A chain becomes an opening
 * bookend row, one numbered row per input node with its name and mapped device type, and a closing
 * bookend row. The first constructor walks the first two ISDInputsArr chains; the second prints
 * one or two chosen chains and picks auto or manual inputs by AutoConfig. Category is a plain name
 * holder.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using CALVAVO.Model;
using System.Linq;
using CALVAVO.Common.Collections;

namespace CALVAVO.ViewModel
{
    public class IsdSummaryPrintVM : ViewModelBase
    {
        Project _project;
        private bool _Channel0Visble;
        private bool _Channel1Visble;
        private List<IsdSummaryPrintItem> _Channel0 = new List<IsdSummaryPrintItem>();
        private List<IsdSummaryPrintItem> _Channel1 = new List<IsdSummaryPrintItem>();

        /// <summary>
        /// Only chains 0 and 1 are read; when HasISDInput is false nothing is added and both
        /// channels end up hidden.
        /// </summary>
        public IsdSummaryPrintVM(Project project)
        {
            _project = project;

            if (_project.HasISDInput())
            {
                for (int i = 0; i < 2; i++)
                {
                    UpdateInput(i);
                }
            }
          
            Channel0Visble = _Channel0.Count > 0;
            Channel1Visble = _Channel1.Count > 0;
        }

        public IsdSummaryPrintVM(Project project, int index0, int index1)
        {
            _project = project;

            UpdateInput2(index0, 0);
            // The second channel is built only for a positive index1, so an index1 of 0 or less
            // leaves Channel1 empty and hidden; index0 is always used.
            if (index1 > 0)
            {
                UpdateInput2(index1, 1);
            }

            Channel0Visble = _Channel0.Count > 0;
            Channel1Visble = _Channel1.Count > 0;
        }

        private void UpdateInput2(int index, int channelindex)
        {
            List<ISDInput>[] inputs = _project.AutoConfig ? _project.ISDInputsArrAuto : _project.ISDInputsArr;
            List<IsdSummaryPrintItem> channel = channelindex == 0 ? _Channel0 : _Channel1;

            // The opening row is an XS-26 controller in auto mode and an end cap otherwise. Unlike
            // UpdateInput there is no empty-chain check here, so even an empty chain yields two
            // bookend rows and a visible channel.
            IsdSummaryPrintItem item = _project.AutoConfig ? new IsdSummaryPrintItem("", "", IsdTypeExtended.XS_26_CONTROLLER) : new IsdSummaryPrintItem("", "", IsdTypeExtended.END_CAP);
            channel.Add(item);
            for (int i = 0; i < inputs[index].Count; i++)
            {
                item = new IsdSummaryPrintItem((i + 1).ToString(), inputs[index].ElementAt(i).NodeName, GetExtendedType(inputs[index].ElementAt(i).NodeType));
                channel.Add(item);
            }
            // The closing row is an SC-10 controller when RootVM.IsSC10 is set, else an end cap in
            // auto mode, else an XS-26 controller. For example, manual mode without SC10 gives
            // END_CAP first and XS_26_CONTROLLER last.
            item = RootVM.IsSC10 ? new IsdSummaryPrintItem("", "", IsdTypeExtended.SC_10_CONTROLLER) : _project.AutoConfig ? new IsdSummaryPrintItem("", "", IsdTypeExtended.END_CAP) : new IsdSummaryPrintItem("", "", IsdTypeExtended.XS_26_CONTROLLER);
            channel.Add(item);
        }
        private void UpdateInput(int index)
        {
            // An empty chain adds nothing, so its channel stays hidden.
            if (_project.ISDInputsArr[index].Count == 0)
            {
                return;
            }
            List<IsdSummaryPrintItem> channel = index == 0 ? _Channel0 : _Channel1;

            IsdSummaryPrintItem item = new IsdSummaryPrintItem("", "", IsdTypeExtended.END_CAP);
            channel.Add(item);
            // For example, a chain with two nodes yields four rows: END_CAP, "1", "2",
            // SC_10_CONTROLLER. Indices are 1-based text, and bookend rows have an empty index and
            // name.
            for (int i = 0; i < _project.ISDInputsArr[index].Count; i++)
            {
                item = new IsdSummaryPrintItem((i + 1).ToString(), _project.ISDInputsArr[index].ElementAt(i).NodeName, GetExtendedType(_project.ISDInputsArr[index].ElementAt(i).NodeType));
                channel.Add(item);
            }
            item = new IsdSummaryPrintItem("", "", IsdTypeExtended.SC_10_CONTROLLER);
            channel.Add(item);
        }

        private IsdTypeExtended GetExtendedType(IsdNodeType type)
        {
            switch (type)
            {
                case IsdNodeType.OptoSafetySensor:
                    return IsdTypeExtended.CONNECTION_BOX;
                case IsdNodeType.SafeGuard:
                    return IsdTypeExtended.DOOR_SWITCH;
                case IsdNodeType.EmergencyStop:
                    return IsdTypeExtended.E_STOP;
                case IsdNodeType.Unknown:
                default:
                    // Unknown and any value not listed above fall back to DOOR_SWITCH.
                    return IsdTypeExtended.DOOR_SWITCH;
            }
        }
        public List<IsdSummaryPrintItem> Channel0 {

            get { return _Channel0; }
        }

        public List<IsdSummaryPrintItem> Channel1 {

            get { return _Channel1; }
        }

        /// <summary>
        /// Set raises property-changed only when the value differs; the private setter means
        /// visibility follows the row counts fixed in the constructors.
        /// </summary>
        public bool Channel0Visble
        {
            get { return this._Channel0Visble; }
            private set
            {
                base.Set(() => this.Channel0Visble, ref this._Channel0Visble, value);
            }
        }

        public bool Channel1Visble
        {
            get { return this._Channel1Visble; }
            private set
            {
                base.Set(() => this.Channel1Visble, ref this._Channel1Visble, value);
            }
        }
    }

    public class IsdSummaryPrintItem : ViewModelBase
    {
        private string _Name;
        private IsdTypeExtended _Type;
        private string _Index;

        public IsdSummaryPrintItem(string index, string name, IsdTypeExtended type)
        {
            this._Index = index;
            this._Name = name;
            this._Type = type;
        }

        public string Index
        {
            get { return this._Index; }
            set
            {
                base.Set(() => this.Index, ref this._Index, value);
            }
        }
        public string Name
        {
            get { return this._Name; }
            set
            {
                base.Set(() => this.Name, ref this._Name, value);
            }
        }

        public IsdTypeExtended Type
        {
            get { return this._Type; }
            set
            {
                base.Set(() => this.Type, ref this._Type, value);
            }
        }
    }
    public class Category
    {
        public String Name { get; set; }
    }

}
