/*
 * Writes delimiter-joined text lines to a file through a StreamWriter. It records whether anything
 * has been written since the last explicit flush, so callers can flush only when there is new
 * output.
 */
namespace SollaRix.Server.Domain.Measurements.Exports {
    public class CsvWriter : IDisposable {
        private readonly StreamWriter _writer;
        private readonly char _delimiter;
        /// <summary>
        /// Set by every written line and cleared by FlushIfNecessary, so repeated flush calls with
        /// nothing new do no work.
        /// </summary>
        private bool _needsFlush;

        public CsvWriter(string filePath, char delimiter = '\t', bool append = false) {
            _delimiter = delimiter;
            // With append false an existing file is overwritten; with true lines go to its end.
            _writer = new StreamWriter(filePath, append);
        }

        public async Task WriteCsvLineAsync(params string[] values) {
            var lineBuilder = new System.Text.StringBuilder();
            bool isFirstValue = true;
            // Values are written as given, with the delimiter only between them: three values give
            // two delimiters and none at the end.
            foreach (string value in values) {
                if (!isFirstValue) {
                    lineBuilder.Append(_delimiter);
                }

                isFirstValue = false;
                lineBuilder.Append(value);
            }

            await _writer.WriteLineAsync(lineBuilder.ToString()).ConfigureAwait(false);
            _needsFlush = true;
        }

        public void Dispose() {
            _writer.Close();
        }

        public void Close() {
            _writer.Flush();
            _writer.Close();
            _writer.Dispose();
        }

        public void FlushIfNecessary() {
            if (_needsFlush) {
                _writer.Flush();
                _needsFlush = false;
            }
        }
    }
}
