using System.Text.Json.Serialization;
using SollaRix.Server.Utils.Common.Reasons.Dtos;

namespace SollaRix.Server.Utils.Common.CQRS
{
    /// <summary>
    /// Dto for <see cref="ICommandResult"/>
    /// </summary>
    [JsonPolymorphic(TypeDiscriminatorPropertyName = "_t")]
    [JsonDerivedType(typeof(SuccessCommandResultDto), "success")]
    [JsonDerivedType(typeof(EntityCommandResultDto), "entity")]
    [JsonDerivedType(typeof(AcceptedCommandResultDto), "accepted")]
    [JsonDerivedType(typeof(ErrorCommandResultDto), "error")]
    public interface ICommandResultDto
    {
        /// <summary>
        /// Backwards compatibility with old command results, for use on client
        /// </summary>
        public ReasonDto? GetReasonForCompatibility()
        {
            // Only the four derived types registered for the "_t" discriminator are matched; any
            // other implementation yields null.
            return this switch
            {
                SuccessCommandResultDto x => x.Reason,
                EntityCommandResultDto x => x.Reason,
                AcceptedCommandResultDto x => x.Reason,
                ErrorCommandResultDto x => x.Reason,
                _ => null
            };
        }

        /// <summary>
        /// Checks wether this command result is a Error result. Backwards compatible with client <see cref="CommandResultDtoExtensions"/>
        /// </summary>
        /// <returns>if <see langword="true"/>, the commands execution was an Error</returns>
        public bool HasErrorForCompatibility()
        {
            // Only ErrorCommandResultDto counts as an error; accepted, entity and success results
            // all return false.
            if (this is ErrorCommandResultDto)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
