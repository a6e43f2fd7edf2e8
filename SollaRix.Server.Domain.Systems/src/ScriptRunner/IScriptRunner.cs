namespace SollaRix.Server.Domain.Systems.ScriptRunner;

public interface IScriptRunner
{
    /// <summary>
    /// Führt einen Befehl auf dem Zielsystem aus. Wenn erfolgreich, wird das entsprechende RunCommandResult zurückgeliefert, bei einem
    /// Fehler wird null geliefert.
    /// </summary>
    /// <param name="file">Befehl - mit vollen Pfad auszuführen</param>
    /// <param name="arguments">Argumente auftrennen in Strings, wie es Windows macht. (z.B. "/u user "mit Space"" wird zu 3 Teilen - "/u" "user" "mit Space"</param>
    /// <param name="winLogFile">Log-Datei auf Windows Systemen - um Console umzuleiten (> Datei). Vorher muss der Pfad der Datei bereits existieren.</param>
    Task<RunCommandResult> RunCommandOnTargetSystemAsync(string file, string[]? arguments = null, string? winLogFile = null);
}
