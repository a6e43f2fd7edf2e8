/*
 * Hands out a writer for the experiment stream info channel.
 */
using System.Threading.Channels;

namespace SollaRix.Server.Contract.Infrastructure.Streams;

public interface IExperimentStreamChannelProvider
{
    ChannelWriter<ExperimentStreamChannelInfo> GetWriter();
}
