namespace Tokens
{
    /// <summary>
    /// An at-rule token that is followed by its own list of values.
    /// </summary>
    internal interface IToken
    {
    }
}
