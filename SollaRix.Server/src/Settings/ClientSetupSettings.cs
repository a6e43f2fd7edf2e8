/*
 * Holds client setup values behind IClientSetupSettings: URL parts (scheme, host, path, port), a
 * local path, the client zip file and its version, batch and batch template file names, and three
 * placeholder strings.
 */
using SollaRix.Server.Contract.Infrastructure.Settings;

namespace SollaRix.Server.Settings;

using System;
using SollaRix.Server.Contract;

public class ClientSetupSettings : IClientSetupSettings
{
    public string Scheme { get; set; }
    public string ServiceHostname { get; set; }
    public string Path { get; set; }
    public string LocalPath { get; set; }
    public int Port { get; set; }
    public string ClientSetupFilePlaceholder { get; set; }
    public string ClientZipFile { get; set; }
    public Version ClientVersion { get; set; }
    public string BatchFile { get; set; }
    public string BatchTemplateFile { get; set; }
    public string UrlPlaceholder { get; set; }
    public string ClientSetupPlaceholder { get; set; }
}
