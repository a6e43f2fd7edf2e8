/*
 * Export kinds; Unknown, Raw and Zip alias Folder, File and Archive.
 */
namespace SollaRix.Server.Domain.Systems.Contract.Exports;

public enum ExportTypeEnum
{
    Folder,
    File,
    Archive,
    Unknown = Folder,
    Raw = File,
    Zip = Archive,
}
