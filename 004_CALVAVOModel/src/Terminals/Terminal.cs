namespace CALVAVO.Model.Terminals
{
    #region Using Directives

    using System.Collections.Generic;

    #endregion

    /// <summary>One numbered wiring terminal of a module.</summary>
    public class Terminal
    {
        public Terminal(Module module, int number)
        {
            Module = module;
            Number = number;
        }

        public Module Module { get; private set; }

        public int Number { get; private set; }
    }

    /// <summary>Something that occupies terminals.</summary>
    public interface IUser
    {
        User TerminalUser { get; }
    }

    /// <summary>The terminals one element occupies.</summary>
    public class User
    {
        private readonly List<Terminal> _Terminals = new List<Terminal>();

        public IList<Terminal> Terminals
        {
            get { return _Terminals; }
        }
    }
}
