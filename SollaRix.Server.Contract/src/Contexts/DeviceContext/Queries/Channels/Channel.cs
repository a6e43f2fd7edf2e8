/*
 * Carries a channel query response: the owning device id, channel name, cell insertion flag and
 * cell id, all filled by the constructor, plus a separate deletion flag.
 */
namespace SollaRix.Server.Contract.Contexts.DeviceContext.Queries.Channels
{
    using System;
    using SollaRix.Server.Contract.Infrastructure.Queries;

    public class Channel : ResponseBase
    {
        /// <summary>
        /// Response id and version number go to the ResponseBase constructor; IsDeleted is not a
        /// parameter, so it starts false.
        /// </summary>
        public Channel(Guid responseId, long versionNumber,
        Guid deviceId, string name, bool isCellInserted, Guid cellId) : base(responseId, versionNumber)
        {
            DeviceId = deviceId;
            Name = name;
            IsCellInserted = isCellInserted;
            CellId = cellId;
        }

        public Guid DeviceId
        {
            get; set;
        }

        public string Name
        {
            get; set;
        }

        public bool IsCellInserted
        {
            get; set;
        }

        public Guid CellId
        {
            get; set;
        }

        public bool IsDeleted
        {
            get; set;
        }
    }
}
