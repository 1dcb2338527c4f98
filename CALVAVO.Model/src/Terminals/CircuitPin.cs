namespace CALVAVO.Model.Terminals
{
    /// <summary>
    /// A role a terminal can take in a circuit, as the terminal queries ask for it.
    /// Convertible_SSO is a convertible terminal used as a solid-state status output; the other
    /// roles come with the terminal rules.
    /// </summary>
    public enum CircuitPin
    {
        Convertible_SSO
    }
}
