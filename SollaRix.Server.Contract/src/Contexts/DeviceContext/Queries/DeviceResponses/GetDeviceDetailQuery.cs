/*
 * Describes the full detail view of one device. DeviceResponse pairs the static DeviceInfo with a
 * live DeviceConnectionState, and DeviceInfo holds one DeviceInfoChannel per channel. Channel
 * counts, temperature settings and the tester type come in through the constructor. Network, OS
 * and version details are filled in later through setters.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using MediatR;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceResponses
{
    public class DeviceConnectionState
    {
        /// <summary>
        /// The state text starts as "Disconnected" and is separate from IsConnected. The two values
        /// can differ unless whoever fills this object sets both.
        /// </summary>
        public string State { get; set; } = "Disconnected";
        public decimal ActualTemperature { get; set; }
        public decimal CpuUsage { get; set; }
        public decimal CpuTemperature { get; set; }
        public decimal HddUsage { get; set; }
        public decimal RamUsage { get; set; }
        public bool IsConnected { get; set; }
        public bool IsFirmwareUpdateRunning { get; set; }
        public bool IsUpdating { get; set; }

    }

    public class DeviceInfo : ResponseBase
    {
        /// <summary>
        /// Starts as an empty list so channel entries can be added without a null check.
        /// </summary>
        public IList<DeviceInfoChannel> ChannelInfos { get; set; } = new List<DeviceInfoChannel>();

        /// <summary>
        /// Stores every argument as given; nothing checks that the free, occupied and testing
        /// counts fit within the available count.
        /// </summary>
        public DeviceInfo(Guid responseId, long versionNumber, long deviceVersionNumber, string deviceName, string base64Picture, string connectionSetting, int numberOfAvailableChannels, int numberOfFreeChannels, int numberOfOccupiedChannels, int numberOfTestingChannels, decimal nominalTemperature, bool isTemperatureControlled, bool shouldBeStarted, string testerType) : base(responseId, versionNumber)
        {
            DeviceVersionNumber = deviceVersionNumber;
            DeviceName = deviceName;
            Base64Picture = base64Picture;
            ConnectionSetting = connectionSetting;
            NumberOfAvailableChannels = numberOfAvailableChannels;
            NumberOfFreeChannels = numberOfFreeChannels;
            NumberOfOccupiedChannels = numberOfOccupiedChannels;
            NumberOfTestingChannels = numberOfTestingChannels;
            NominalTemperature = nominalTemperature;
            IsTemperatureControlled = isTemperatureControlled;
            ShouldBeStarted = shouldBeStarted;
            TesterType = testerType;
            ControllerTargetVersion = new Version(0, 0, 0, 0);
        }

        public string TesterType { get; set; }
        public long DeviceVersionNumber { get; set; }
        public string DeviceName { get; set; }
        public string Base64Picture { get; set; }
        public string ConnectionSetting { get; set; }
        public int NumberOfAvailableChannels { get; set; }
        public int NumberOfFreeChannels { get; set; }
        public int NumberOfOccupiedChannels { get; set; }
        public int NumberOfTestingChannels { get; set; }
        public decimal NominalTemperature { get; set; }
        public bool IsTemperatureControlled { get; set; }
        /// <summary>
        /// OsVersion, the two controller versions, IpAddress, Hostname and IsExperimentRunning are
        /// not set by the constructor, so they stay null or false until assigned.
        /// </summary>
        public string OsVersion { get; set; }
        public Version ControllerTargetVersion { get; set; }
        public Version ControllerCurrentVersion { get; set; }
        public string IpAddress { get; set; }
        public string Hostname { get; set; }
        public bool ShouldBeStarted { get; set; }
        public bool IsExperimentRunning { get; set; }
    }

    public class DeviceInfoChannel
    {
        public Guid ChannelId { get; set; }
        public Guid CellId { get; set; }
        public string CellTag { get; set; }
        public Guid ExperimentId { get; set; }
        public string FirmwareDate { get; set; }
        public string FirmwareVersion { get; set; }
        public string ChannelBoardId { get; set; }
        public string ChannelBoardRevision { get; set; }
        public string ChannelName { get; set; }
        public string SerialNumber { get; set; }
        public int ChannelNumber { get; set; }
        public bool CanExecuteScript { get; set; }
        public bool IsOccupied { get; set; }
        public bool IsTesting { get; set; }
        public bool IsRemoved { get; set; }
        public bool HardwareDiscovered { get; set; }
    }

    public class DeviceResponse : ResponseBase
    {
        /// <summary>
        /// Device is null until assigned, while State below is created up front and so is never
        /// null unless replaced.
        /// </summary>
        public DeviceInfo Device { get; set; }
        public DeviceConnectionState State { get; set; } = new DeviceConnectionState();

        public DeviceResponse(Guid responseId, long versionNumber) : base(responseId, versionNumber)
        {
        }
    }
}
