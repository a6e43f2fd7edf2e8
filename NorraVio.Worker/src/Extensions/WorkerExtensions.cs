/*
 * Adds extension methods to a worker board that build a serial command sequence setting the
 * display device alias or IP address, then hand that sequence to the board to run.
 */
using NorraVio.Hardware.Commands;

namespace NorraVio.Worker.Extensions;

public static class WorkerExtensions
{
    public static void SetHostname(this IWorkerBoard board, string controllerAlias)
    {
        var cmd = SerialCommandSequence.CreateSetDisplayDeviceAlias(controllerAlias);
        board.ExecuteCommandSequence(cmd);
    }

    public static void SetIP(this IWorkerBoard board, string controllerIp)
    {
        var cmd = SerialCommandSequence.CreateSetDisplayDeviceIp(controllerIp);
        board.ExecuteCommandSequence(cmd);
    }
}
