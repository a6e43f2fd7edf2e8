/*
 * Static helpers that turn field-name arrays and row dictionaries into delimited lines on a
 * StreamWriter owned by the caller. Header, unit and data lines all go through BuildLine and
 * QuoteIfNeeded, so the same quoting rule applies to every line.
 */
using SollaRix.Server.Domain.Integrations.Contract.Export;

namespace SollaRix.Server.Domain.Integrations.Integration.Export;

/// <summary>
/// Writes integration CSV content with structured fields.
/// Handles RFC 4180 quoting for values containing delimiters, quotes, or newlines.
/// </summary>
internal static class IntegrationCsvWriter
{
    /// <summary>
    /// Writes UTF-8 without a BOM and leaves the stream open, so the caller can rewind and read it
    /// after disposing the writer.
    /// </summary>
    public static StreamWriter CreateWriter(Stream stream)
    {
        return new StreamWriter(stream, new System.Text.UTF8Encoding(false), leaveOpen: true);
    }

    public static async Task WriteHeaderAsync(StreamWriter writer, string[] fieldNames, char delimiter)
    {
        await writer.WriteLineAsync(BuildLine(fieldNames, f => QuoteIfNeeded(f, delimiter), delimiter)).ConfigureAwait(false);
    }

    public static async Task WriteLineAsync(StreamWriter writer, string[] values, char delimiter)
    {
        await writer.WriteLineAsync(BuildLine(values, v => QuoteIfNeeded(v, delimiter), delimiter)).ConfigureAwait(false);
    }

    public static async Task WriteRowsAsync(
        StreamWriter writer,
        IEnumerable<Dictionary<string, string>> rows,
        string[] fieldNames,
        char delimiter)
    {
        foreach (var row in rows)
        {
            // Columns follow the order of fieldNames, not the dictionary order. A missing key or a
            // null value writes an empty cell, and keys that are not in fieldNames are ignored.
            await writer.WriteLineAsync(
                    BuildLine(fieldNames, f => QuoteIfNeeded(row.TryGetValue(f, out var v) ? v ?? string.Empty : string.Empty, delimiter), delimiter))
                .ConfigureAwait(false);
        }
    }

    private static string BuildLine(string[] fields, Func<string, string> cellSelector, char delimiter)
    {
        return string.Join(delimiter, fields.Select(cellSelector));
    }

    private static string QuoteIfNeeded(string value, char delimiter)
    {
        // For example, with ',' as the delimiter, the value a"b,c becomes "a""b,c". Values with no
        // delimiter, quote or line break pass through unchanged.
        if (value.Contains(delimiter) || value.Contains('"') || value.Contains('\n') || value.Contains('\r'))
        {
            return $"\"{value.Replace("\"", "\"\"")}\"";
        }

        return value;
    }
}
