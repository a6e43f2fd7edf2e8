/*
 * Positional record holding one background script job's inputs; equality compares the arguments
 * array by reference.
 */
using SollaRix.Server.Domain.Systems.MaintenanceTasks;

namespace SollaRix.Server.Domain.Systems.MaintenanceTasks;

public record ScriptOnWindowsHostBackgroundJobInput(string Name, string ScriptPath, string[] Arguments, bool ContinueAfterApplicationShutdown, string LogFileName);
