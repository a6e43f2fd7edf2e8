/*
 * Round-trips CSV text through the export writer and the import reader. It also checks how the
 * reader handles rows that are too long or too short, blank lines and headerless input.
 * ExportAsync writes every row first, then reads the writer's readable stream to the end as text.
 */
using SollaRix.Server.Domain.Integrations.Contract.Export;
using SollaRix.Server.Domain.Integrations.Contract.Import;
using SollaRix.Server.Domain.Integrations.Integration.Export;
using SollaRix.Server.Domain.Integrations.Integration.Import;

namespace SollaRix.Server.Tests.Domain;

public class IntegrationCsvTests
{
    /// <summary>
    /// The header and units lines follow fields and units in the given order; each row is a map
    /// from field name to value.
    /// </summary>
    private static async Task<string> ExportAsync(CsvExportFileSettings settings, string[] fields, string[] units, params Dictionary<string, string>[] rows)
    {
        var writer = new CsvExportWriter(settings, fields, units);
        await writer.WriteRowsAsync(rows);
        using var reader = new StreamReader(await writer.GetReadableStreamAsync());
        return await reader.ReadToEndAsync();
    }

    [Fact]
    public async Task ExportedOutputLinesImportBackWithHeaderUnitsAndQuotedValues()
    {
        var fields = new[] { "t", "U", "comment" };
        var units = new[] { "s", "V", "" };
        // The comment value contains the delimiter and double quotes. The writer has to quote it
        // so that the import splits that line into exactly three values again.
        var csv = await ExportAsync(
            new CsvExportFileSettings { Delimiter = ';', IncludeHeader = true, IncludeUnits = true },
            fields, units,
            new Dictionary<string, string> { ["t"] = "0.5", ["U"] = "3.7", ["comment"] = "step; \"CC\"" },
            new Dictionary<string, string> { ["t"] = "1.0", ["U"] = "3.8" });

        var (names, readUnits, rows) = IntegrationCsvReader.Parse(
            csv, new CsvImportFileSettings { Delimiter = ';', IncludeHeader = true, IncludeUnits = true });

        Assert.Equal(fields, names);
        Assert.Equal(units, readUnits);
        Assert.Equal(2, rows.Count);
        Assert.Equal(new[] { "0.5", "3.7", "step; \"CC\"" }, rows[0]);
        // A value missing from a row is written empty and read back as null.
        Assert.Equal(new[] { "1.0", "3.8", null }, rows[1]);
    }

    [Fact]
    public void RowsAreFittedToTheHeaderAndBlankLinesSkipped()
    {
        // Row "1,2,3" has one value more than the two header names, and "4" has one fewer; the
        // empty line between them produces no row.
        var csv = "a,b\r\n1,2,3\r\n\r\n4\r\n";

        var (names, units, rows) = IntegrationCsvReader.Parse(csv, new CsvImportFileSettings { Delimiter = ',', IncludeHeader = true });

        Assert.Equal(new[] { "a", "b" }, names);
        // Without IncludeUnits no units line is read, so each header name gets a null unit.
        Assert.All(units, Assert.Null);
        // The surplus 3 is dropped, and the missing b is filled with null.
        Assert.Equal(new[] { new[] { "1", "2" }, new[] { "4", null } }, rows);
    }

    [Fact]
    public void WithoutHeaderNothingIsImported()
    {
        // With IncludeHeader false the reader returns no names and no rows, even though the text
        // holds two lines.
        var (names, _, rows) = IntegrationCsvReader.Parse("1;2\n3;4", new CsvImportFileSettings { IncludeHeader = false });

        Assert.Empty(names);
        Assert.Empty(rows);
    }
}
