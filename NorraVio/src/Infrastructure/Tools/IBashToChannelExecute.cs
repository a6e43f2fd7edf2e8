/*
 * Contract for running a shell command and reading its output strings one at a time, with
 * asynchronous disposal.
 */
using NorraVio.HardwareMonitor.Bash;
using Microsoft.Extensions.Logging;
using System.Threading.Channels;

namespace NorraVio.Infrastructure.Tools;

public interface IBashToChannelExecute : IAsyncDisposable
{
	Task ExecuteToChannelAsync(string cmd);
	ValueTask<bool> WaitToReadAsync();
	ValueTask<string> ReadAsync();
}
