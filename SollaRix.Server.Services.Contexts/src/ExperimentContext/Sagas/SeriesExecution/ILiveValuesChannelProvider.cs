/*
 * Hands out the writing end of a System.Threading.Channels channel of MeasurementValueList items.
 */
using SollaRix.Server.Contract.Infrastructure.Streams;
using System.Threading.Channels;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SeriesExecution;

public interface ILiveValuesChannelProvider
{
    ChannelWriter<MeasurementValueList> GetWriter();
}
