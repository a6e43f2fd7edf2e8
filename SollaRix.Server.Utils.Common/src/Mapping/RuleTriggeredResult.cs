/*
 * Groups one triggered mapping rule with ancestors, action, old and new values.
 */
namespace SollaRix.Server.Utils.Common.Mapping;

public record struct RuleTriggeredResult(MappingRule Rule, object[] Ancestors, MappingAction Action, object OldValue, object NewValue);
