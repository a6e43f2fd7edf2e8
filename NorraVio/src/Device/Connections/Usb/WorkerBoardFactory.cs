/*
 * Wraps board connections from IBoardConnectionFactory in WorkerBoard objects. The hardware and
 * simulated methods differ only in which connection factory method they call.
 */
using NorraVio.Board;
using NorraVio.Hardware.HardwareCommunications;
using NorraVio.Worker;

namespace NorraVio.Device.Connections.Usb
{
    public class WorkerBoardFactory : IWorkerBoardFactory
    {
    private readonly IBoardConnectionFactory _boardConnectionFactory;

    public WorkerBoardFactory(IBoardConnectionFactory boardConnectionFactory)
    {
        _boardConnectionFactory = boardConnectionFactory;
    }

    /// <summary>
    /// All work here is synchronous. The already-completed Task comes from Task.FromResult, so
    /// awaiting it never yields.
    /// </summary>
    public Task<IWorkerBoard> CreateAsync(ChannelTag id)
    {
            var channel = _boardConnectionFactory.Create(id);
            var device = new WorkerBoard(channel);

            return Task.FromResult<IWorkerBoard>(device);
        }

        public Task<IWorkerBoard> CreateSimulatedAsync(ChannelTag input)
        {
            var channel = _boardConnectionFactory.CreateSimulated(input);
            var device = new WorkerBoard(channel);
            return Task.FromResult<IWorkerBoard>(device);
        }
    }
}
