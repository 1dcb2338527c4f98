namespace CALVAVO.Model.Property
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    #endregion

    /// <summary>
    /// The settings of a node the edit dialog changes. A copy of a node keeps them, and knows the
    /// connections of the node copied (its sources or destinations), so the dialog can tell them;
    /// Project.UpdateElementProperties gives the settings back to the element's own nodes.
    /// </summary>
    public abstract partial class Node
    {
        private NodeVisibility _Visibility = NodeVisibility.Visible;

        /// <summary>A hidden node is not shown and takes no connection.</summary>
        public NodeVisibility Visibility
        {
            get { return _Visibility; }
            set
            {
                if (_Visibility != value)
                {
                    _Visibility = value;
                    FirePropertyChanged("Visibility");
                }
            }
        }

        /// <summary>Takes the settings of another node of the same kind (a copy edited).</summary>
        internal virtual void TakeSettings(Node other)
        {
            Visibility = other._Visibility;
        }
    }

    public partial class InputNode
    {
        private int? _MinimumConnections;
        private int? _EnabledSourcesCount;
        private bool _IsMutable;

        /// <summary>
        /// One signal coming in, with how it is read: inverted (Polarity), muted, and for an AVM
        /// input the time it is monitored within.
        /// </summary>
        public partial class Source
        {
            private NodePolarity _Polarity = NodePolarity.NormallyClosed;
            private TimeLimit _MonitoringLimit;

            /// <summary>Sources are the connected signals, so each is connected and enabled.</summary>
            public bool IsConnected
            {
                get { return Node != null; }
            }

            public bool IsEnabled
            {
                get { return IsConnected; }
            }

            public NodePolarity Polarity
            {
                get { return _Polarity; }
                set { _Polarity = value; }
            }

            public bool IsMuted { get; set; }

            /// <summary>The monitoring time of the signal, up to 300 s in steps of 10 ms.</summary>
            public TimeLimit MonitoringLimit
            {
                get
                {
                    return _MonitoringLimit ?? (_MonitoringLimit = new TimeLimit(PropertyType.MonitoringTimeLimit, TimeSpan.Zero,
                        TimeSpan.Zero, TimeSpan.FromSeconds(300), TimeSpan.FromMilliseconds(10)));
                }
            }

            internal void TakeSettings(Source other)
            {
                _Polarity = other._Polarity;
                IsMuted = other.IsMuted;
                MonitoringLimit.Value = other.MonitoringLimit.Value;
            }

            internal Source Copy()
            {
                var copy = new Source(Node);
                copy.TakeSettings(this);
                return copy;
            }
        }

        /// <summary>The signals connected.</summary>
        public IList<Source> ConnectedSources
        {
            get { return _Sources.Where(s => s.IsConnected).ToList(); }
        }

        /// <summary>The fewest signals the node can be set to take; MaximumConnections unless set.</summary>
        public int MinimumConnections
        {
            get { return _MinimumConnections ?? MaximumConnections; }
            set { _MinimumConnections = value; }
        }

        /// <summary>How many signals the node is set to take, from MinimumConnections to MaximumConnections.</summary>
        public int EnabledSourcesCount
        {
            get { return _EnabledSourcesCount ?? MaximumConnections; }
            set
            {
                if (value < MinimumConnections || value > MaximumConnections)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Outside " + MinimumConnections + ".." + MaximumConnections);
                }
                if (EnabledSourcesCount != value)
                {
                    _EnabledSourcesCount = value;
                    FirePropertyChanged("EnabledSourcesCount");
                }
            }
        }

        /// <summary>Whether the node can be hidden: every input but the primary one.</summary>
        public bool IsCollapsible
        {
            get { return Type != PropertyType.InputNodePrimary; }
        }

        /// <summary>Whether each signal can be inverted: a node combining several signals.</summary>
        public bool IsInvertible
        {
            get { return MaximumConnections > 1; }
        }

        /// <summary>Whether each signal can be muted (a muting function's input).</summary>
        public bool IsMutable
        {
            get { return _IsMutable; }
            set { _IsMutable = value; }
        }

        private void CopySettingsTo(InputNode copy)
        {
            copy.Visibility = Visibility;
            copy._MinimumConnections = _MinimumConnections;
            copy._EnabledSourcesCount = _EnabledSourcesCount;
            copy._IsMutable = _IsMutable;
            copy._Sources.AddRange(_Sources.Select(s => s.Copy()));
        }

        internal override void TakeSettings(Node other)
        {
            base.TakeSettings(other);
            var node = (InputNode)other;
            MaximumConnections = node.MaximumConnections;
            _MinimumConnections = node._MinimumConnections;
            _EnabledSourcesCount = node._EnabledSourcesCount;
            _IsMutable = node._IsMutable;
            foreach (Source source in _Sources)
            {
                Source edited = node._Sources.FirstOrDefault(s => s.Node == source.Node);
                if (edited != null)
                {
                    source.TakeSettings(edited);
                }
            }
            FirePropertyChanged("Sources");
        }
    }

    public partial class OutputNode
    {
        private bool _IsInverted;

        /// <summary>How many input nodes the node is connected to.</summary>
        public int TotalConnectedDestinations
        {
            get { return _Destinations.Count; }
        }

        /// <summary>Whether the signal can be inverted (an input's output).</summary>
        public bool IsInvertible { get; set; }

        public bool IsInverted
        {
            get { return _IsInverted; }
            set
            {
                if (_IsInverted != value)
                {
                    _IsInverted = value;
                    FirePropertyChanged("IsInverted");
                }
            }
        }

        private void CopySettingsTo(OutputNode copy)
        {
            copy.Visibility = Visibility;
            copy.IsInvertible = IsInvertible;
            copy._IsInverted = _IsInverted;
            copy._Destinations.AddRange(_Destinations);
        }

        internal override void TakeSettings(Node other)
        {
            base.TakeSettings(other);
            var node = (OutputNode)other;
            IsInvertible = node.IsInvertible;
            IsInverted = node._IsInverted;
        }
    }
}
