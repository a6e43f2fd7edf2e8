/*
 * Defaults for CSV import are a ';' delimiter, IncludeHeader true and IncludeUnits false, and a
 * with-expression can override any of them.
 */
namespace SollaRix.Server.Domain.Integrations.Contract.Import
{
    public record CsvImportFileSettings : IImportFileSettings
    {
        public char Delimiter { get; init; } = ';';

        public bool IncludeHeader { get; init; } = true;

        public bool IncludeUnits { get; init; } = false;
    }
}
