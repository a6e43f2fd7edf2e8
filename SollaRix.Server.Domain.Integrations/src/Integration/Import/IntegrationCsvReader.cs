/*
 * Parses CSV text line by line. The first line gives the field names, an optional second line
 * gives the units, and every further non-blank line becomes a row aligned to the field names.
 * ParseLine splits a single line into fields and handles quoted values with doubled quotes. Parse
 * then sizes the units and each row to the width of the header.
 */
using SollaRix.Server.Domain.Integrations.Contract.Import;

namespace SollaRix.Server.Domain.Integrations.Integration.Import;

/// <summary>
/// Parses CSV content into field names, optional unit row, and data rows.
/// Handles quoted fields with escaped double quotes.
/// </summary>
internal static class IntegrationCsvReader
{
    public static (string[] FieldNames, string[] Units, List<string[]> DataRows) Parse(
        string content,
        CsvImportFileSettings settings)
    {
        // Splitting on '\n' and trimming '\r' accepts both LF and CRLF endings, and each physical
        // line is then parsed on its own.
        var lines = content.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
        var currentLine = 0;

        // Without a header no lines are read at all, so all three results are empty.
        if (!settings.IncludeHeader || currentLine >= lines.Length)
        {
            return (Array.Empty<string>(), Array.Empty<string>(), new List<string[]>());
        }

        var fieldNames = ParseLine(lines[currentLine++], settings.Delimiter).Select(f => f.Trim()).ToArray();

        string[] units;
        if (settings.IncludeUnits && currentLine < lines.Length)
        {
            var unitLine = ParseLine(lines[currentLine++], settings.Delimiter);
            units = new string[fieldNames.Length];
            for (var i = 0; i < fieldNames.Length; i++)
            {
                units[i] = i < unitLine.Length ? unitLine[i].Trim() : string.Empty;
            }
        }
        else
        {
            // With no unit row, units still has one slot per field, and each slot is left null.
            units = new string[fieldNames.Length];
        }

        var dataRows = new List<string[]>();
        while (currentLine < lines.Length)
        {
            if (string.IsNullOrWhiteSpace(lines[currentLine]))
            {
                currentLine++;
                continue;
            }

            var rawFields = ParseLine(lines[currentLine++], settings.Delimiter);
            var row = new string[fieldNames.Length];
            for (var i = 0; i < fieldNames.Length; i++)
            {
                var value = i < rawFields.Length ? rawFields[i] : null;
                row[i] = string.IsNullOrEmpty(value) ? null : value;
            }
            dataRows.Add(row);
        }

        return (fieldNames, units, dataRows);
    }

    private static string[] ParseLine(string line, char delimiter)
    {
        if (string.IsNullOrEmpty(line)) return Array.Empty<string>();

        var fields = new List<string>();
        var i = 0;

        while (true)
        {
            if (i < line.Length && line[i] == '"')
            {
                i++;
                var sb = new System.Text.StringBuilder();
                while (i < line.Length)
                {
                    if (line[i] == '"' && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        sb.Append('"');
                        i += 2;
                    }
                    else if (line[i] == '"')
                    {
                        i++;
                        break;
                    }
                    else
                    {
                        sb.Append(line[i++]);
                    }
                }
                fields.Add(sb.ToString());
            }
            else
            {
                var start = i;
                while (i < line.Length && line[i] != delimiter) i++;
                // Unquoted fields are trimmed, while quoted fields keep their inner whitespace.
                fields.Add(line[start..i].Trim());
            }

            if (i >= line.Length)
            {
                break;
            }

            // Steps past the delimiter. If the delimiter was the last character, a trailing empty
            // field is added, so a,b, yields a, b and an empty string.
            i++;
            if (i == line.Length)
            {
                fields.Add(string.Empty);
                break;
            }
        }

        return fields.ToArray();
    }
}
