/*
 * Creates each missing directory along a remote SFTP path, walking it one segment at a time from
 * the root.
 */
using Renci.SshNet;
using Renci.SshNet.Common;

namespace SollaRix.Server.Utils.Server.Extensions;

public static class SftpExtensions
{
    public static void CreateDirectoryRecursively(this SftpClient client, string path)
    {
        var current = "";

        if (path[0] == '/')
        {
            path = path.Substring(1);
        }

        while (!string.IsNullOrEmpty(path))
        {
            var p = path.IndexOf('/');
            // current is always built as absolute, "/a" then "/a/b", so a relative path is treated
            // as rooted at '/'.
            current += '/';
            if (p >= 0)
            {
                current += path.Substring(0, p);
                path = path.Substring(p + 1);
            }
            else
            {
                current += path;
                path = "";
            }

            try
            {
                // An existing segment must be a directory or this throws; a missing one is created
                // before the next segment.
                var attributes = client.GetAttributes(current);
                if (!attributes.IsDirectory)
                {
                    throw new Exception("not directory");
                }
            }
            catch (SftpPathNotFoundException)
            {
                client.CreateDirectory(current);
            }
        }
    }
}
