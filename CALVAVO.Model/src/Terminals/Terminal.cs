namespace CALVAVO.Model.Terminals
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Linq;

    #endregion

    /// <summary>
    /// One numbered wiring terminal of a module. A terminal serves one element unless MaximumUsers
    /// lets several share it.
    /// </summary>
    public class Terminal
    {
        public Terminal(Module module, int number, int maximumUsers = 1)
        {
            Module = module;
            Number = number;
            MaximumUsers = maximumUsers;
        }

        public Module Module { get; private set; }

        public int Number { get; private set; }

        /// <summary>Identifies the terminal on its module: its number.</summary>
        public int PinID
        {
            get { return Number; }
        }

        public int MaximumUsers { get; private set; }

        public bool IsSharing
        {
            get { return MaximumUsers > 1; }
        }

        /// <summary>How many elements of the module's project are wired to the terminal.</summary>
        public int TotalUsers
        {
            get
            {
                return Module == null || Module.Project == null ? 0
                    : Module.Project.Elements.OfType<IUser>().Count(u => u.TerminalUser.Terminals.Contains(this));
            }
        }

        public bool TerminalFull
        {
            get { return TotalUsers >= MaximumUsers; }
        }
    }

    /// <summary>Something that occupies terminals.</summary>
    public interface IUser
    {
        User TerminalUser { get; }
    }

    /// <summary>The terminals one element occupies.</summary>
    public class User
    {
        private readonly IList<Terminal> _Terminals;

        public User() : this(new List<Terminal>())
        {
        }

        /// <summary>A user of the terminals held in the list given (a circuit's).</summary>
        internal User(IList<Terminal> terminals)
        {
            _Terminals = terminals;
        }

        public IList<Terminal> Terminals
        {
            get { return _Terminals; }
        }
    }
}
