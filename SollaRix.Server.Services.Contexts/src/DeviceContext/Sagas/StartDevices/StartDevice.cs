/*
 * Holds the read-model data for starting one device: its start flag, tester type, connection
 * settings, name and channels, with IsStartable combining flag and type.
 * StartDeviceConnectionHandler looks these entries up by ResponseId to rename connected
 * controllers.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.StartDevices
{
	public class StartDevice : ResponseBase
	{
		public StartDevice(Guid responseId, long versionNumber, bool shouldBeStarted, string connectionSettings,
			string deviceName, TesterType type) : base(responseId, versionNumber)
		{
			ShouldBeStarted = shouldBeStarted;
			ConnectionSettings = connectionSettings;
			DeviceName = deviceName;
			Type = type;
		}

		public TesterType Type { get; set; }
		public bool ShouldBeStarted { get; set; }
		public string ConnectionSettings { get; set; }
		public string DeviceName { get; set; }
		/// <summary>
		/// Starts as an empty list, not null, so callers can add channels without a null check.
		/// </summary>
		public List<StartDeviceChannel> Channels { get; set; } = new List<StartDeviceChannel>();

		/// <summary>
		/// Both conditions are needed: a device marked to start but with type Unknown is never
		/// startable.
		/// </summary>
		public bool IsStartable => ShouldBeStarted && Type != TesterType.Unknown;
	}
}
