namespace SollaRix.Server.Utils.Common.CQRS;

/// <summary>
/// Interface for actions that produce a file response.
/// </summary>
public interface ISingleFileResponse
{
    /// <summary>
    /// The caller sends this stream as the file body under Filename.
    /// </summary>
    Stream Stream { get; init; }
    string Filename { get; init; }
}
