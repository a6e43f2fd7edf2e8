/*
 * Reports a device's total channel count and its free channel count as two plain integers. The
 * constructor stores both as given, without checking that the free count stays within the total.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using MediatR;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Queries.FreeChannels
{

    public class FreeChannels : ResponseBase
    {
        public FreeChannels(Guid responseId, long versionNumber, int numberOfChannels, int numberOfFreeChannels) : base(responseId, versionNumber)
        {
            NumberOfChannels = numberOfChannels;
            NumberOfFreeChannels = numberOfFreeChannels;
        }

        public int NumberOfChannels { get; set; }
        public int NumberOfFreeChannels { get; set; }
    }

}
