/*
 * Query response for one device, holding its name and its channel list; the response id and
 * version number go to the base response constructor.
 */
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ExperimentCells
{
    public sealed class ExperimentCellDevice : SollaRix.Server.Contract.Infrastructure.Queries.ResponseBase
    {
        public ExperimentCellDevice(Guid responseId, long versionNumber, string deviceName, List<ExperimentCellChannel> channels) 
            : base(responseId, versionNumber)
        {
            DeviceName = deviceName;
            // The caller's list is kept by reference, so later changes to that list show up here.
            Channels = channels;
        }

        public  string DeviceName { get; set; }
        public  List<ExperimentCellChannel> Channels { get; set; }
    }
}
