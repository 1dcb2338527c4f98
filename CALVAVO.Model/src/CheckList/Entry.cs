namespace CALVAVO.Model.CheckList
{
    #region Using Directives

    using System;

    #endregion

    /// <summary>
    /// One line of the build check list: what is wrong, in which project, and the element it is
    /// about (null when it is about the project as a whole).
    /// </summary>
    public class Entry
    {
        #region Constructors

        public Entry(CheckListMessageType messageType, Project project, Element.Base element)
        {
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
            MessageType = messageType;
            Project = project;
            Element = element;
        }

        #endregion Constructors

        #region Properties

        public CheckListMessageType MessageType { get; private set; }

        public Project Project { get; private set; }

        public Element.Base Element { get; private set; }

        #endregion Properties
    }
}
