/*
 * Describes a file returned by a query by its content stream, name and media type. The media type
 * falls back to a generic binary value when omitted.
 */
using System.IO;

namespace SollaRix.Server.Utils.Common.CQRS
{
    public record FileQueryResult(Stream Stream, string FileName, string MediaType = "application/octet-stream")
    {
        /// <summary>
        /// The backing fields take the constructor arguments, so with-expressions can replace each
        /// value through the init accessors.
        /// </summary>
        private readonly Stream _stream = Stream;
        private readonly string _fileName = FileName;
        private readonly string _mediaType = MediaType;

        public Stream Stream { get => _stream; init => _stream = value; }
        public string FileName { get => _fileName; init => _fileName = value; }
        public string MediaType { get => _mediaType; init => _mediaType = value; }
    }
}
