/*
 * Names the operating system choices for imports; All is 0, so an unset value means All.
 */
namespace SollaRix.Server.Services.Contexts.SystemContext.ProcessManagers.ImportProcess
{
    public enum ImportOsEnum
    {
        All = 0,
        Windows = 1,
        Linux = 2
    }
}
