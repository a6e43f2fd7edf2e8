/*
 * A format-specific export sink: write batches of rows, then take one readable stream.
 */
namespace SollaRix.Server.Domain.Integrations.Integration.Export;

internal interface IExportWriter
{
    string MediaType { get; }
    Task WriteRowsAsync(IEnumerable<Dictionary<string, string>> rows);
    Task<Stream> GetReadableStreamAsync();
}
