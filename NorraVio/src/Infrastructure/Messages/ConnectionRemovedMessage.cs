/*
 * Pipeline message describing a removed connection by its Id, Path and FtdiDescription, with its
 * own EventId and creation time.
 */
using System;
using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Infrastructure.Messages;

public sealed record ConnectionRemovedMessage : IPipelineMessage
{
    /// <summary>
    /// The parameters have the same names as the properties, so the body needs `this.` to assign
    /// the properties instead of the parameters.
    /// </summary>
    public ConnectionRemovedMessage(Guid Id, string Path, string FtdiDescription)
    {
        this.FtdiDescription = FtdiDescription;
        this.Id = Id;
        this.Path = Path;
    }

    public string FtdiDescription { get; set; }
    public Guid Id { get; set; }
    public string Path { get; set; }
    /// <summary>
    /// Supports `var (id, path, desc) = message;`, yielding values in the constructor's parameter
    /// order.
    /// </summary>
    public void Deconstruct(out Guid Id, out string Path, out string FtdiDescription)
    {
        Id = this.Id;
        Path = this.Path;
        FtdiDescription = this.FtdiDescription;
    }
    public Guid EventId { get; set; } = Guid.NewGuid();

    public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;
}
