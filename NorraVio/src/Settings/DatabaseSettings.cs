/*
 * Plain settings object holding an in-memory switch plus the database directory and filename.
 */
namespace NorraVio.Settings;

public class DatabaseSettings
{
    public bool InMemory { get; set; }
    public string DatabaseDirectory { get; set; }
    public string DatabaseFilename { get; set; }
}
