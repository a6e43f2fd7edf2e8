namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime;

/// <summary>
/// A temperature controller or its control script refused or failed a request.
/// </summary>
public class TemperatureControllerException : Exception
{
    public TemperatureControllerException(string message) : base(message)
    {
    }

    public TemperatureControllerException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
