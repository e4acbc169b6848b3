namespace HeaderTokens
{
    /// <summary>
    /// An at-rule header that carries an attribute list after its prefix.
    /// </summary>
    internal interface IHeaderToken
    {
    }
}
