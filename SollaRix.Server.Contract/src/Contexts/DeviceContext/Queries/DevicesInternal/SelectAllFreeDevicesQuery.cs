/*
 * Describes a device in an internal listing. The record carries its name, connection setting,
 * picture and occupied channel count. Three helper objects hang off it: temperature limits, OS and
 * firmware version data, and capability flags. The constructor takes all three helper objects
 * ready-built and keeps the same instances, so later changes to them show through this record.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using MediatR;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DevicesInternal
{
    public class DeviceInternal : ResponseBase
    {
        /// <summary>
        /// Only assigns the arguments. Null helper objects are accepted and stay null.
        /// </summary>
        public DeviceInternal(Guid responseId, long versionNumber, string deviceName, string connectionSetting, string base64Picture, int numberOfChannelsOccupied, DeviceTemperature temperature, DeviceOsVersion deviceOsVersion, DeviceFunctions deviceFunctions, long deviceVersionNumber) : base(responseId, versionNumber)
        {
            DeviceName = deviceName;
            ConnectionSetting = connectionSetting;
            Temperature = temperature;
            DeviceOsVersion = deviceOsVersion;
            DeviceFunctions = deviceFunctions;
            DeviceVersionNumber = deviceVersionNumber;
            Base64Picture = base64Picture;
            NumberOfChannelsOccupied = numberOfChannelsOccupied;
        }

        public string DeviceName { get; set; }
        public string ConnectionSetting { get; set; }
        public string Base64Picture { get; set; }
        public int NumberOfChannelsOccupied { get; set; }
        public DeviceTemperature Temperature { get; set; }
        public DeviceOsVersion DeviceOsVersion { get; set; }
        public DeviceFunctions DeviceFunctions { get; set; }
        public long DeviceVersionNumber { get; set; }
    }

    public class DeviceFunctions
    {
        public bool CanHeat { get; set; }
        public bool CanCool { get; set; }
        public bool CanLogData { get; set; }
        public bool CanDoBatteryTesting { get; set; }
    }

    public class DeviceOsVersion
    {
        public string OsVersion { get; set; }
        public string MainboardId { get; set; }
        public string MainboardRevision { get; set; }
        public string FirmwareVersion { get; set; }
        public string FirmwareDate { get; set; }
        /// <summary>
        /// A null ControllerVersion means no controller version has been assigned.
        /// </summary>
        public Version ControllerVersion { get; set; }
    }

    public class DeviceTemperature
    {
        public decimal MinimalTemperature { get; set; }
        public decimal MaximalTemperature { get; set; }
        public decimal NominalTemperature { get; set; }
        public decimal ActualTemperature { get; set; }
        public bool ControlTemperature { get; set; }

        /// <summary>
        /// Sets a default temperature range of 10 to 80. Nominal and actual temperature stay 0
        /// until assigned, and ControlTemperature stays false, so a new instance does not ask for
        /// temperature control.
        /// </summary>
        public DeviceTemperature()
        {
            MinimalTemperature = 10;
            MaximalTemperature = 80;
        }
    }
}
