namespace SollaRix.Server.Utils.Common.Exceptions;

/// <summary>
/// Base of the exceptions a command validation raises; the validator collection generator selects
/// its members by this base type.
/// </summary>
public abstract class ValidationCommandExceptionBase : Exception
{
    protected ValidationCommandExceptionBase(string message) : base(message)
    {
    }
}
