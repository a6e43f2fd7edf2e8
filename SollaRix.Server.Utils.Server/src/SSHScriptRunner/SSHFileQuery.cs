/*
 * Pairs a query naming a remote file with the response record that its handler returns, wrapped in
 * a single result.
 */
using SollaRix.Server.Utils.Common.CQRS;
using System.IO;

namespace SollaRix.Server.Utils.Server.SSHScriptRunner
{
    /// <summary>
    /// FileHasReadPermissions defaults to true when callers omit it.
    /// </summary>
    public record SSHFileQuery(string RemoteFile, bool FileHasReadPermissions = true) 
        : IQuery<SingleResult<SSHFileResponse>>;

    public record SSHFileResponse : ISingleFileResponse
    {
        public Stream Stream { get; init; }
        public string Filename { get; init; }
        public bool NotFound { get; init; }
    }
}
