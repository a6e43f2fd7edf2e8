using System.Reactive.Linq;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk.Values;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Readmodel.Queries.StreamData.Chunk;

namespace SollaRix.Server.Tests.Store;

public class SeriesChunkTests
{
    private static Queue<SeriesData> Points(params int[] seconds) =>
        new(seconds.Select(second => new SeriesData
        {
            X = new DoubleSeriesDataValue { Value = second },
            Y = new DoubleSeriesDataValue { Value = second * 10 },
            PointInTime = TimeSpan.FromSeconds(second),
            Attributes = new List<ISeriesDataValue>()
        }));

    [Fact]
    public async Task Series_points_are_written_in_chunks_and_read_back_in_time_order()
    {
        var database = StoreTestKit.NewReadModelDatabase();
        var setting = new StreamChunkSetting { ChunkSize = 2 };
        var writer = new MongoStreamChunkWriter(StoreTestKit.Log<MongoStreamChunkWriter>(), database, setting);
        var reader = new MongoStreamChunkReader(StoreTestKit.Log<MongoStreamChunkReader>(), database, setting);
        var series = Guid.NewGuid();
        var measurement = Guid.NewGuid();

        // A chunk takes the points of a call; the next call starts a new chunk once it is full.
        Assert.Equal(1, await writer.AppendAsync(series, measurement, MeasurementValueType.Decimal, MeasurementValueType.Decimal, Points(1)));
        Assert.Equal(1, await writer.AppendAsync(series, measurement, MeasurementValueType.Decimal, MeasurementValueType.Decimal, Points(2)));
        Assert.Equal(2, await writer.AppendAsync(series, measurement, MeasurementValueType.Decimal, MeasurementValueType.Decimal, Points(3, 4)));
        Assert.Equal(3, await writer.AppendAsync(series, measurement, MeasurementValueType.Decimal, MeasurementValueType.Decimal, Points(5)));
        Assert.Equal(Tuple.Create(3, false), await reader.GetLastChunkNumberAndSeriesFinishedAsync(series, measurement));
        Assert.True(await writer.CloseChunksAsync(3, series, measurement, true, new List<Guid>()));

        var (finished, last, points) = reader.GetSeriesData(series, measurement, TimeSpan.FromSeconds(1.5), 100);

        Assert.True(finished);
        Assert.Equal(TimeSpan.FromSeconds(5), last);
        var read = await points.ToList();
        Assert.Equal(new[] { 2.0, 3, 4, 5 }, read.Select(point => point.PointInTime.TotalSeconds));
        Assert.Equal(50, ((DoubleSeriesDataValue)read[^1].Y).Value);
        Assert.Equal(Tuple.Create(3, true), await reader.GetLastChunkNumberAndSeriesFinishedAsync(series, measurement));
    }

    [Fact]
    public async Task A_batch_larger_than_a_chunk_is_split_and_a_limit_below_the_chunk_size_reads_the_newest_points()
    {
        var database = StoreTestKit.NewReadModelDatabase();
        var setting = new StreamChunkSetting { ChunkSize = 3 };
        var writer = new MongoStreamChunkWriter(StoreTestKit.Log<MongoStreamChunkWriter>(), database, setting);
        var reader = new MongoStreamChunkReader(StoreTestKit.Log<MongoStreamChunkReader>(), database, setting);
        var series = Guid.NewGuid();
        var measurement = Guid.NewGuid();

        // Seven points in one call fill chunks 1 and 2 and start chunk 3.
        Assert.Equal(3, await writer.AppendAsync(series, measurement, MeasurementValueType.Decimal, MeasurementValueType.Decimal, Points(1, 2, 3, 4, 5, 6, 7)));

        var (_, last, points) = reader.GetSeriesData(series, measurement, TimeSpan.Zero, 2);

        Assert.Equal(TimeSpan.FromSeconds(7), last);
        Assert.Equal(new[] { 6.0, 7 }, (await points.ToList()).Select(point => point.PointInTime.TotalSeconds));
    }

    [Fact]
    public async Task Points_appended_after_the_series_was_deleted_are_stored_again()
    {
        var database = StoreTestKit.NewReadModelDatabase();
        var setting = new StreamChunkSetting { ChunkSize = 10 };
        var writer = new MongoStreamChunkWriter(StoreTestKit.Log<MongoStreamChunkWriter>(), database, setting);
        var reader = new MongoStreamChunkReader(StoreTestKit.Log<MongoStreamChunkReader>(), database, setting);
        var series = Guid.NewGuid();
        var measurement = Guid.NewGuid();

        await writer.AppendAsync(series, measurement, MeasurementValueType.Decimal, MeasurementValueType.Decimal, Points(1, 2));
        await writer.DeleteAsync(series, measurement);
        Assert.Equal(1, await writer.AppendAsync(series, measurement, MeasurementValueType.Decimal, MeasurementValueType.Decimal, Points(3)));

        var (_, _, points) = reader.GetSeriesData(series, measurement, TimeSpan.Zero, 100);

        Assert.Equal(new[] { 3.0 }, (await points.ToList()).Select(point => point.PointInTime.TotalSeconds));
    }
}
