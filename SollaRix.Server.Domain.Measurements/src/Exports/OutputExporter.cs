/*
 * Writes tab-separated measurement rows with fixed-width, space-padded columns. The first
 * AppendAsync call sets each field's width from its name, the first row's value and its type. That
 * same call writes a row of names and a row of units, and every call then writes one padded row in
 * field order. FinishAsync closes the file, and FlushIfNecessary passes flushing through to the
 * CsvWriter.
 */
using System.Collections.Concurrent;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.Domain.Measurements.Exports {
    public class OutputExporter : IDisposable {
        private readonly OutputField[] _fields;

        private readonly CsvWriter _csvWriter;

        /// <summary>
        /// Field order, used to sort each row's keys into column positions.
        /// </summary>
        private string[] _orderedFieldNames = null!;

        /// <summary>
        /// Filled only on the first append, so widths come from the first row alone; formatters
        /// fall back to width 4 for any other name.
        /// </summary>
        private IDictionary<string, ColumnSettings> _columnsLength = new ConcurrentDictionary<string, ColumnSettings>();

        /// <summary>
        /// Guards the one-time width calculation and the two header rows.
        /// </summary>
        private bool _headerWritten;

        public OutputExporter(string filePath, OutputField[] fields) {
            _fields = fields;
            _orderedFieldNames = _fields.Select(i => i.Name).ToArray();
            _csvWriter = new CsvWriter(filePath, '\t');
        }

        public async Task AppendAsync(Dictionary<string, string> values) {
            if (!_headerWritten) {
                foreach (var field in _fields) {
                    var fieldValue = values.TryGetValueOrDefault(field.Name, string.Empty);
                    _columnsLength[field.Name] = new ColumnSettings(field.Name.Length);

                    // A null value counts as length 4. Example: name "Temp" (4) with first value
                    // "123.5" (5) gives width 7.
                    if (_columnsLength[field.Name].Length < (fieldValue?.Length ?? 4) + 2) {
                        _columnsLength[field.Name] = new ColumnSettings((fieldValue?.Length ?? 4) + 2);
                    }

                    if (_columnsLength[field.Name].Length < 4) {
                        _columnsLength[field.Name] = new ColumnSettings(field.Name.Length);
                    }

                    if (_columnsLength[field.Name].Length < 12 && field.Type == "timespan") {
                        _columnsLength[field.Name] = new ColumnSettings(12);
                    }

                    if (field.Type == "double" || field.Type == "decimal") {
                        // Numeric types ignore all the rules above and always get width 9 with
                        // rounding.
                        _columnsLength[field.Name] = new ColumnSettings(9, true);
                    }
                }

                await _csvWriter.WriteCsvLineAsync(_fields.Select(i => FormatColumnHeader(i)).ToArray()).ConfigureAwait(false);
                await _csvWriter.WriteCsvLineAsync(_fields.Select(i => FormatColumnUnit(i)).ToArray()).ConfigureAwait(false);
                _headerWritten = true;
            }

            // Keys not among the fields get index -1 and sort first; fields absent from the
            // dictionary produce no cell.
            await _csvWriter
                .WriteCsvLineAsync(values.OrderBy(i => Array.IndexOf(_orderedFieldNames, i.Key)).Select(i => FormatColumnValue(i.Key, i.Value)).ToArray())
                .ConfigureAwait(false);
        }

        private string FormatColumnHeader(OutputField i) {
            var column = _columnsLength.TryGetValueOrDefault(i.Name, new ColumnSettings(4));

            return i.Name.PadRight(column.Length);
        }

        private string FormatColumnUnit(OutputField i) {
            var column = _columnsLength.TryGetValueOrDefault(i.Name, new ColumnSettings(4));

            return (i.Unit ?? string.Empty).PadRight(column.Length);
        }

        private string FormatColumnValue(string fieldName, string value) {
            value ??= string.Empty;

            var column = _columnsLength.TryGetValueOrDefault(fieldName, new ColumnSettings(4));

            if (column.RoundDouble) {
                double valueDouble = value.ToDoubleWithDefault();
                // Above ten million in magnitude, such as 12345678.9, the value is rounded to a
                // whole number, here 12345679. It is padded but never cut, so the cell can grow
                // wider than 9.
                if (Math.Abs(valueDouble) > 10_000_000) {
                    valueDouble = Math.Round(valueDouble, 0);
                    value = valueDouble.ToString(System.Globalization.CultureInfo.InvariantCulture).PadRight(column.Length);
                    return value;
                }

                valueDouble = Math.Round(valueDouble, 6);
                // Otherwise six decimals, padded to the width and passed through SubstringToMax
                // with that width.
                value = valueDouble.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture).PadRight(column.Length).SubstringToMax(column.Length);
                return value;
            }

            return value.PadRight(column.Length);
        }

        public void Dispose() {
            _csvWriter.Dispose();
        }

        /// <summary>
        /// Flushes and closes synchronously, then returns an already completed task.
        /// </summary>
        public ValueTask FinishAsync() {
            _csvWriter.Close();
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Flushes only if a row was written since the last flush.
        /// </summary>
        public void FlushIfNecessary() {
            _csvWriter.FlushIfNecessary();
        }
    }
}
