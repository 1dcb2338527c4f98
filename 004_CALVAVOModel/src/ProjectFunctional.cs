namespace CALVAVO.Model
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using CALVAVO.Model.Functional;
    using CALVAVO.Model.Property;
    using CALVAVO.Model.Query;
    using CALVAVO.Model.Terminals;

    #endregion

    /// <summary>
    /// The project's ties to its pages and connections: each page knows its project, and each
    /// connected node knows the nodes at the other end (OutputNode.Destinations,
    /// InputNode.Sources), kept in step with FunctionalPages and FunctionalConnections.
    /// </summary>
    public partial class Project
    {
        #region Fields

        /// <summary>The connections whose ends were told of them, so a Reset can undo them all.</summary>
        private readonly List<Connection> _AttachedConnections = new List<Connection>();

        #endregion Fields

        #region Properties

        /// <summary>
        /// How many more status outputs the project can take. The project-wide limit is not known
        /// to the model yet (equipment rules), so this throws until it is.
        /// </summary>
        public int TotalRemainingStatusOutputs
        {
            get { throw new NotImplementedException("The project limit of status outputs is not in the model yet."); }
        }

        /// <summary>
        /// How many more virtual status outputs the project can take. The limit is not known to the
        /// model yet, so this throws until it is.
        /// </summary>
        public int TotalRemainingVirtualStatusOutputs
        {
            get { throw new NotImplementedException("The project limit of virtual status outputs is not in the model yet."); }
        }

        /// <summary>
        /// How many more function blocks the project can take. The limit is not known to the model
        /// yet, so this throws until it is.
        /// </summary>
        public int TotalRemainingFunctionBlocks
        {
            get { throw new NotImplementedException("The project limit of function blocks is not in the model yet."); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The terminals of a module (all modules when null) that can serve the given pin, each
        /// with whether it is still free for the user asking (null: any user). Which terminals
        /// serve which pin is not in the model yet, so this throws until it is.
        /// </summary>
        public IEnumerable<Result<Terminal>> QueryAvailableTerminals(Module module, CircuitPin pin, IUser user)
        {
            throw new NotImplementedException("The terminal rules per circuit pin are not in the model yet.");
        }

        private void WatchFunctionalCollections()
        {
            _FunctionalPages.CollectionChanged += FunctionalPages_CollectionChanged;
            _FunctionalConnections.CollectionChanged += FunctionalConnections_CollectionChanged;
        }

        private void FunctionalPages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Page page in e.OldItems)
                {
                    page.Project = null;
                }
            }
            // A Reset gives no old items, so every page still held is set again below.
            foreach (Page page in _FunctionalPages)
            {
                page.Project = this;
            }
        }

        private void FunctionalConnections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Detach what left and attach what came; a Reset has no item lists, so everything
            // attached is compared with what the collection now holds.
            foreach (Connection connection in _AttachedConnections.ToArray())
            {
                if (!_FunctionalConnections.Contains(connection))
                {
                    connection.Output.RemoveDestination(connection.Input);
                    connection.Input.RemoveSource(connection.Output);
                    _AttachedConnections.Remove(connection);
                }
            }
            foreach (Connection connection in _FunctionalConnections)
            {
                if (!_AttachedConnections.Contains(connection))
                {
                    connection.Output.AddDestination(connection.Input);
                    connection.Input.AddSource(connection.Output);
                    _AttachedConnections.Add(connection);
                }
            }
        }

        #endregion Methods
    }
}
