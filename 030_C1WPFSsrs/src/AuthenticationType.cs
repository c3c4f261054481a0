namespace C1.WPF.Ssrs
{
    /// <summary>
    /// How <see cref="ConnectionBase"/> authenticates at the report server.
    /// </summary>
    public enum AuthenticationType
    {
        /// <summary>NTLM with the given or the current Windows credential.</summary>
        NTLM,
        /// <summary>Basic with the given user name and password; anonymous without them.</summary>
        Basic,
        /// <summary>Windows (negotiated) authentication.</summary>
        Windows,
    }
}
