/*
 * Helpers for paths and URIs that share no state: one creates a new empty directory under the
 * system temp folder, one resolves a relative path against the entry assembly's folder, and one
 * builds an export URI from a destination template by replacing placeholder path segments with
 * values from the export destination.
 */
using System;
using System.IO;
using System.Linq;

namespace SollaRix.Server.Contract.Extensions
{
    public static class PathExtensions
    {
        public static string GetUniqueTemporaryDirectory()
        {
            // GetRandomFileName gives a different name on each call, so each call normally gets
            // its own new directory.
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }

        public static string ConvertRelativePathToAbsolutePathForLocalFile(this string relativePath)
        {
            // Empty and whitespace-only strings are rejected too, with the same
            // ArgumentNullException as null.
            if (string.IsNullOrWhiteSpace(relativePath))
            {
                throw new ArgumentNullException(nameof(relativePath));
            }
            // The base is the folder of the entry assembly, not the working directory; if
            // relativePath is rooted, Path.Combine returns it unchanged.
            return Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), relativePath);
        }

        public static Uri GetDestination(this IExportDestination exportExportDestination)
        {
            // Each template segment has its slashes stripped, empty segments are dropped, and the
            // rest are joined with leading '/'. A segment that exactly matches a bracketed
            // placeholder is replaced by its value run through ReplaceInvalidChars; any other
            // segment is kept as is. For example, segments "/", "exports/", "[ExperimentId]/" with
            // ExperimentId 42 give "/exports/42". The template's query and fragment are not
            // copied.
            var builder = new UriBuilder
            {
                Scheme = exportExportDestination.DestinationTemplate.Scheme,
                Host = exportExportDestination.DestinationTemplate.Host,
                UserName = exportExportDestination.DestinationTemplate.UserInfo,
                Port = exportExportDestination.DestinationTemplate.Port,
                Path = exportExportDestination.DestinationTemplate.Segments.Select(item => item.Replace("/", "")).Where(item => !string.IsNullOrWhiteSpace(item)).Aggregate(string.Empty,
                    (current, segment) => current + "/" + segment switch
                    {
                        "[ExperimentName]" => exportExportDestination.ExperimentName.ReplaceInvalidChars(),
                        "[CellTag]" => exportExportDestination.CellTag.ReplaceInvalidChars(),
                        "[ComposerName]" => exportExportDestination.ComposerName.ReplaceInvalidChars(),
                        "[CellGroupId]" => exportExportDestination.CellGroupId.ToString().ReplaceInvalidChars(),
                        "[CellGroupName]" => exportExportDestination.CellGroupName.ReplaceInvalidChars(),
                        "[ExperimentId]" => exportExportDestination.ExperimentId.ToString().ReplaceInvalidChars(),
                        "[ExperimentCellId]" => exportExportDestination.ExperimentCellId.ToString().ReplaceInvalidChars(),
                        "[ComposerId]" => exportExportDestination.ComposerId.ToString().ReplaceInvalidChars(),
                        "[FileName]" => exportExportDestination.FileName.ReplaceInvalidChars(),
                        _ => segment
                    })
            };

            return builder.Uri;
        }
    }
}
