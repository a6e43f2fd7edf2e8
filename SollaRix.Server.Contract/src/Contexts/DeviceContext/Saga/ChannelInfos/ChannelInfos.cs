/*
 * Describes one device channel in full. It holds the owning device, channel number and name,
 * hardware and firmware identifiers, occupancy and testing flags, and the experiment and cell it
 * is linked to. The constructor sets only the response id and version number. Every other property
 * must be filled through setters, so an unfilled Guid is empty, strings are null and flags are
 * false.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using MediatR;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Saga.ChannelInfos
{
    public class ChannelInfo : ResponseBase
    {
        public ChannelInfo(Guid responseId, long versionNumber) : base(responseId, versionNumber)
        {
        }

        public Guid DeviceId { get; set; }
        public string DeviceName { get; set; }
        public int ChannelNumber { get; set; }
        public string ChannelName { get; set; }
        public string SerialNumber { get; set; }
        public string ChannelBoardId { get; set; }
        public string ChannelBoardRevision { get; set; }
        public string FirmwareVersion { get; set; }
        public string FirmwareDate { get; set; }
        public string ChannelInfoState { get; set; }
        public bool IsOccupied { get; set; }
        public bool IsTesting { get; set; }
        public Guid ExperimentId { get; set; }
        public Guid CellId { get; set; }
        public Guid ExperimentCellId { get; set; }
        public string CellTag { get; set; }
        public ChannelTestState TestState { get; set; }
        public ChannelInfoType Type { get; set; }
    }
}
