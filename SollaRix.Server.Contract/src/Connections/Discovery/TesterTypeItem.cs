/*
 * Response item naming a controller type with a picture string; it implements IResponse directly
 * with a settable id and success flag.
 */
using System;

using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Connections.Discovery
{
    public class TesterTypeItem : IResponse
    {
        public string Base64Picture { get; set; }

        public string Name { get; set; }

        public ControllerType Type { get; set; }
        public Guid ResponseId { get; set; }
        public bool IsSuccessful { get; set; }
    }
}
