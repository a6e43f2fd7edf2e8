/*
 * Buffers a CSV export in memory. Each WriteRowsAsync call appends a batch of rows through
 * IntegrationCsvWriter, and the header and unit lines are written once, before the first batch.
 * GetReadableStreamAsync flushes and disposes the writer, then returns the buffer rewound to the
 * start. Calls must come in that order, because no rows can be written once the stream has been
 * handed out.
 */
using SollaRix.Server.Domain.Integrations.Contract.Export;

namespace SollaRix.Server.Domain.Integrations.Integration.Export;

internal sealed class CsvExportWriter : IExportWriter
{
    public string MediaType => "text/csv";
    private readonly MemoryStream _stream = new();
    private readonly StreamWriter _writer;
    private readonly CsvExportFileSettings _settings;
    private readonly string[] _fieldNames;
    private readonly string[] _units;
    private bool _headerWritten;

    public CsvExportWriter(CsvExportFileSettings settings, string[] fieldNames, string[] units)
    {
        _settings = settings;
        _fieldNames = fieldNames;
        _units = units;
        // No byte-order mark is emitted, and leaveOpen keeps the MemoryStream usable after the
        // writer is disposed in GetReadableStreamAsync.
        _writer = new StreamWriter(_stream, new System.Text.UTF8Encoding(false), leaveOpen: true);
    }

    public async Task WriteRowsAsync(IEnumerable<Dictionary<string, string>> rows)
    {
        // The flag is set even when both header and units are disabled, so later batches never
        // write either line.
        if (!_headerWritten)
        {
            if (_settings.IncludeHeader)
            {
                await IntegrationCsvWriter.WriteHeaderAsync(_writer, _fieldNames, _settings.Delimiter).ConfigureAwait(false);
            }

            if (_settings.IncludeUnits)
            {
                await IntegrationCsvWriter.WriteLineAsync(_writer, _units, _settings.Delimiter).ConfigureAwait(false);
            }
            _headerWritten = true;
        }

        await IntegrationCsvWriter.WriteRowsAsync(_writer, rows, _fieldNames, _settings.Delimiter).ConfigureAwait(false);
    }

    public async Task<Stream> GetReadableStreamAsync()
    {
        await _writer.FlushAsync().ConfigureAwait(false);
        await _writer.DisposeAsync().ConfigureAwait(false);
        _stream.Position = 0;
        return _stream;
    }
}
