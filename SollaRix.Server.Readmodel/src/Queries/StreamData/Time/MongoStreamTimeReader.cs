using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Time;
using MongoDB.Driver;
using MongoDB.Driver.Linq;

namespace SollaRix.Server.Readmodel.Queries.StreamData.Time
{
    /// <summary>
    /// Reads values for one stream from its own collection, where each document covers one hour and
    /// nests minute entries, which in turn nest second entries.
    /// </summary>
    public class MongoStreamTimeReader<T> : IStreamTimeReader<T> where T : IStreamTimeValue
    {
        private readonly IMongoDatabase _dataBase;

        public MongoStreamTimeReader(IMongoDatabase dataBase)
        {
            _dataBase = dataBase;
        }

        /// <summary>
        /// The "N" format writes the Guid as 32 hex digits with no hyphens, so every stream id maps
        /// to exactly one collection name.
        /// </summary>
        private string GetCollectionName(Guid streamTimeId)
        {
            return $"streamtime-{streamTimeId:N}";
        }

        public Task<IEnumerable<T>> ReadAsync(Guid streamTimeId,
            DateTimeOffset startPoint,
            TimeResolutionEnum resolution = TimeResolutionEnum.Hours,
            TimeAggregationEnum timeAggregation = TimeAggregationEnum.Average)
        {
            // Seconds read raw entries, which carry no aggregation, while minutes and hours store
            // only aggregated values, so each resolution accepts only the matching kind of
            // aggregation.
            if (resolution == TimeResolutionEnum.Seconds && timeAggregation != TimeAggregationEnum.None)
            {
                throw new ArgumentException("For Seconds only Aggregation.None possible");
            }

            if (resolution != TimeResolutionEnum.Seconds && timeAggregation == TimeAggregationEnum.None)
            {
                throw new ArgumentException("For Minutes & Hours Aggregation.None not possible");
            }

            // Hour documents are filtered first, so the finer Date and Minute filters below only
            // narrow results within hours that start at or after startPoint.
            var query = _dataBase
                .GetCollection<StreamTimeHour<T>>(GetCollectionName(streamTimeId))
                .AsQueryable()
                .Where(item => item.Hour >= startPoint);

            switch (resolution)
            {
                case TimeResolutionEnum.Seconds:
                    // Flattens every hour's minutes and then their seconds, and sorts by
                    // timestamp.
                    var values = query
                        .SelectMany(item => item.Minutes)
                        .SelectMany(item => item.Seconds)
                        .Where(item => item.Date >= startPoint)
                        .OrderBy(item => item.Date);

                    return Task.FromResult(values.ToEnumerable());

                case TimeResolutionEnum.Minutes:
                    // The aggregation kinds are compared by integer value, so the stored enum and
                    // TimeAggregationEnum must share numeric values. No ordering is applied here
                    // or for hours.
                    var result = query
                        .SelectMany(item => item.Minutes)
                        .Where(item => item.Minute >= startPoint)
                        .SelectMany(item => item.AggregatedValues)
                        .Where(item => (int)item.Enum == (int)timeAggregation)
                        .Select(item => item.Value);

                    // AsEnumerable does not run the query; it runs when the caller enumerates the
                    // result.
                    return Task.FromResult(result.AsEnumerable());

                case TimeResolutionEnum.Hours:
                    var hourResult = query
                        .SelectMany(item => item.AggregatedValues)
                        .Where(item => (int)item.Enum == (int)timeAggregation)
                        .Select(item => item.Value);

                    return Task.FromResult(hourResult.AsEnumerable());

                // Reached only for values outside the three defined resolutions.
                default:
                    throw new ArgumentOutOfRangeException(nameof(resolution), resolution, null);
            }
        }
    }
}
