/*
 * An event-argument type that carries no data beyond what EventArgs provides.
 */
namespace CALVAVO.Model
{
    #region Using Directives

    using System;

    #endregion

    public class ProjectUpdatedEventArgs : EventArgs
    {
        #region Constructors

        public ProjectUpdatedEventArgs()
        {

        }
        #endregion Constructors
    }
}
