using NorraVio.Infrastructure.Enums;
using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Infrastructure.Messages;
/// <summary>
/// Message detailing how far along we are with a device flashing run
/// </summary>
public sealed record FlashProgressMessage : IPipelineMessage
{
    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="ProgressType">The current state/step of the flash operation</param>
    /// <param name="PercentageDone">The percentage of the current step that has been successullfy completed</param>
    /// <param name="RetryCounter">The number of repetitions of the current operation that had to be attempted</param>
    public FlashProgressMessage(UpdateOperationType ProgressType, double PercentageDone, int RetryCounter)
    {
        // The parameters share the property names, so this. is required; without it each line
        // assigns a parameter to itself and the properties keep their defaults.
        this.ProgressType = ProgressType;
        this.PercentageDone = PercentageDone;
        this.RetryCounter = RetryCounter;
        // A fresh id and local timestamp come with every construction; a with-expression copy
        // keeps them. PercentageDone is stored as given, with no range check.
        EventId = Guid.NewGuid();
        Created = DateTimeOffset.Now;
    }


    /// <summary>
    /// The current state/step of the flash operation
    /// </summary>
    public UpdateOperationType ProgressType
    {
        get;
        set;
    }

    /// <summary>
    /// The percentage of the current step that has been successullfy completed
    /// </summary>
    public double PercentageDone
    {
        get;
        set;
    }

    /// <summary>
    /// The number of repetitions of the current operation that had to be attempted
    /// </summary>
    public int RetryCounter
    {
        get;
        set;
    }

    /// <summary>
    /// The unique ID of the message
    /// </summary>
    public Guid EventId
    {
        get;
        set;
    }

    /// <summary>
    /// The date time at which the message was created
    /// </summary>
    public DateTimeOffset Created
    {
        get;
        set;
    }

    /// <summary>
    /// Splits the message into its progress values
    /// </summary>
    public void Deconstruct(out UpdateOperationType ProgressType, out double PercentageDone, out int RetryCounter)
    {
        // Hand-written, as a record without a positional parameter list gets no Deconstruct. The
        // out order matches the ctor, e.g. var (type, percent, retries) = message.
        ProgressType = this.ProgressType;
        PercentageDone = this.PercentageDone;
        RetryCounter = this.RetryCounter;
    }
}
