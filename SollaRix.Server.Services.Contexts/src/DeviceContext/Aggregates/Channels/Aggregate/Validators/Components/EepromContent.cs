/*
 * Rejects a command whose EEPROM content is blank, reporting the eepromContentShouldNotBeEmpty
 * key; ChangeCellInfoValidator pulls this rule in through Include.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    /// <summary>
    /// Generic over IEepromContent, so any command exposing that property can reuse this one rule.
    /// </summary>
    public class EepromContent<T> : ValidatorBase<T> where T : IEepromContent
    {
        public EepromContent()
        {
            // NotEmpty rejects null, empty and whitespace-only content.
            RuleFor(item => item.EepromContent).NotEmpty().BuildWithError("eepromContentShouldNotBeEmpty");
        }
    }
}
