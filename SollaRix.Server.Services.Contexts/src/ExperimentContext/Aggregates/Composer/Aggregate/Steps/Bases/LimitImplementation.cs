/*
 * Keeps an ordered list of step limits and renders them as Lua-style script text. Each limit
 * becomes an indexed function that compares a field with a value, joins any extra and/or
 * conditions, then switches to another step. Callers add, change and remove limits and conditions,
 * then read ScriptLimitString. The index resolver maps a next-step id to a step index and runs
 * only during that read, so the resolver in place at that moment is the one used. AddProgress and
 * NumberOfSteps, set from outside, decide whether and how progress calls are emitted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases
{
    public class LimitImplementation
    {
        /// <summary>
        /// Turns a next-step id into the number written into SwitchTo(...); called at render time
        /// for loop limits and for limits that do not switch next.
        /// </summary>
        private Func<Guid, int> _indexResolver;

        public LimitImplementation(Func<Guid, int> indexResolver)
        {
            _indexResolver = indexResolver;
            Limits = new List<Limit>();
        }
        
        /// <summary>
        /// Each limit becomes one entry keyed by its 0-based position, so reordering Limits changes
        /// the keys. Example, with AddProgress false: one limit on "U", BiggerThan, value 4.2, no
        /// conditions, that switches next, gives "[0] = function(limit) if U &gt; 4.2 then
        /// SwitchNext() end end" inside the braces. An empty list yields the braces around a blank
        /// line.
        /// </summary>
        public string ScriptLimitString
        {
            get
            {
                var output = "limits = {\n";
                // Values are formatted with the invariant culture, so the decimal separator is
                // always a dot whatever the server culture.
                var limitAdd = Limits.Select((item, index) =>
                    $"\t\t\t\t[{index}] = function(limit) if {ConvertFieldName(item.FieldName)} {ConvertCompareEnum(item.Operator)} {item.ScriptValue.ToString(CultureInfo.InvariantCulture)} {GetConditions(item)}then {GetSwitcher(item)}end end");
                return output + String.Join(",\n", limitAdd) + "\n\t\t\t}";
            }
        }

        public IList<Limit> Limits { get; }
        
        public bool GotLimitWithLoops => Limits.Any(item => item.IsLoopLimit);

        /// <summary>
        /// True when exactly one limit loops, or when every limit switches next. Because All is
        /// true for an empty list, no limits also gives true.
        /// </summary>
        public bool ProgressPossible => Limits.Count(item => item.IsLoopLimit) == 1 || GotLimitWithSwitchNextOnly;

        public bool GotLimitWithSwitchNextOnly => Limits.All(limit => limit.SwitchNext);

        public bool AddProgress { get; set; }

        public int NumberOfSteps { get; set; }

        private string GetSwitcher(Limit limit)
        {
            if (limit.IsLoopLimit)
            {
                const string indent = "\t\t\t\t\t";
                // Decimal division: Loops 4 gives 25, Loops 3 gives 33.333…; Loops 0 throws
                // DivideByZeroException while the string is built.
                var percentage = 100 / (decimal)limit.Loops;
                var add = string.Empty;
                add += "\n";
                if (AddProgress)
                {
                    add += indent + $"AddProgress({percentage.ToString(CultureInfo.InvariantCulture)})" + "\n";
                }
                add += indent + "IncLoops(limit)" + "\n";
                // The script counts passes in limit.loops and jumps back to the resolved step
                // until the count reaches Loops. It then resets the counter to 0, so a later
                // re-entry starts fresh, and moves on.
                add += indent + $"if limit.loops < {limit.Loops} then SwitchTo({_indexResolver(limit.NextStepId)}) else limit.loops=0 SwitchNext() end" + "\n";
                add += indent;
                return add;
            }

            if (AddProgress && GotLimitWithSwitchNextOnly)
            {
                // Integer division: NumberOfSteps 3 gives 33, 7 gives 14, and 0 throws
                // DivideByZeroException.
                var percentage = 100 / NumberOfSteps;
                const string indent = "\t\t\t\t\t";
                return "\n" + indent + $"AddProgress({percentage})" + "\n" + indent + "SwitchNext() ";
            }
            
            // Every branch ends in a space or indent, so the "end" that ScriptLimitString appends
            // stays a separate token.
            return !limit.SwitchNext ? $"SwitchTo({_indexResolver(limit.NextStepId)}) " : "SwitchNext() ";
        }

        private string GetConditions(Limit limit)
        {
            // Each condition ends with a space so "then" follows cleanly. Example: And, field
            // "|I|", LessThan, 0.5 renders "and math.abs(I) < 0.5 ".
            var outputCondition = string.Empty;
            if (limit.HasLimitConditions)
            {
                foreach (var limitCondition in limit.LimitConditions)
                {
                    outputCondition += ConvertConditionEnum(limitCondition.Condition) + " " + ConvertFieldName(limitCondition.FieldName) + " " + ConvertCompareEnum(limitCondition.Operator)
                        + " " + limitCondition.ScriptValue.ToString(CultureInfo.InvariantCulture) + " ";
                }
            }

            return outputCondition;
        }

        public void AddLimit(Limit limit)
        {
            Limits.Add(limit);
        }

        public void SetIndexResolver(Func<Guid, int> indexResolver)
        {
            _indexResolver = indexResolver;
        }

        public void ChangeLimit(Limit limit)
        {
            // Single throws InvalidOperationException when the id is missing or duplicated. The
            // replacement takes the old limit's conditions and its old position, so conditions on
            // the incoming limit are dropped.
            var removeLimit = Limits.Single(item => item.LimitId == limit.LimitId);
            var limitCondition = removeLimit.LimitConditions;
            var index = Limits.IndexOf(removeLimit);
            Limits.Remove(removeLimit);

            limit.LimitConditions = limitCondition;

            Limits.Insert(index, limit);
        }

        public void RemoveLimit(Guid limitId)
        {
            var limit = Limits.Single(item => item.LimitId == limitId);
            Limits.Remove(limit);
            
        }

        public void AddLimitCondition(LimitCondition limitCondition)
        {
            // Single throws if no limit, or more than one, has the condition's LimitId.
            var limit = Limits.Single(item => item.LimitId == limitCondition.LimitId);
            limit.LimitConditions.Add(limitCondition);
        }

        public void ChangeLimitCondition(LimitCondition limitCondition)
        {
            var limit = Limits.Single(item => item.LimitId == limitCondition.LimitId);
            // Replaces in place, so the condition keeps its position and the rendered order of
            // and/or clauses stays the same.
            var changeLimit = limit.LimitConditions.Single(item => item.LimitConditionId == limitCondition.LimitConditionId);

            var index = limit.LimitConditions.IndexOf(changeLimit);
            limit.LimitConditions.Remove(changeLimit);
            limit.LimitConditions.Insert(index, limitCondition);
        }

        public void RemoveLimitCondition(Guid limitConditionId)
        {
            // The first query finds the condition and the second finds the limit that owns it.
            // Both use Single, so a missing id or one present more than once throws.
            var conditionToRemove = Limits
                .SelectMany(item => item.LimitConditions)
                .Single(item => item.LimitConditionId == limitConditionId);
            
            var limit = Limits
                .SelectMany(item => item.LimitConditions, (limit1, condition) => new { limit= limit1, condition })
                .Where(item => item.condition.LimitConditionId == limitConditionId)
                .Select(item => item.limit).Single();
            
            limit.LimitConditions.Remove(conditionToRemove);
        }

        public bool CheckComplete()
        {
            // A step counts as complete once it has at least one limit.
            return Limits.Count != 0;
        }
        
        private string ConvertFieldName(string fieldName)
        {
            // A name wrapped in pipes becomes an absolute value: "|I|" gives "math.abs(I)".
            // Replace strips every pipe, so "|a|b|" gives "math.abs(ab)". ".+" needs at least one
            // character, so "||" and names without both outer pipes pass through unchanged.
            var regex = new Regex(@"^\|.+\|$");
            if (!regex.IsMatch(fieldName))
            {
                return fieldName;
            }
            
            return "math.abs(" + fieldName.Replace("|", string.Empty) + ")";

        }

        /// <summary>
        /// Only the two operators are mapped; any other value throws ArgumentOutOfRangeException
        /// while ScriptLimitString is built.
        /// </summary>
        private string ConvertCompareEnum(CompareEnum compare)
        {
            switch (compare)
            {
                case CompareEnum.BiggerThan:
                    return ">";
                case CompareEnum.LessThan:
                    return "<";
                default:
                    throw new ArgumentOutOfRangeException(nameof(compare), compare, null);
            }
        }

        /// <summary>
        /// Only And and Or are mapped; any other value throws during rendering of the conditions.
        /// </summary>
        private string ConvertConditionEnum(ComposerLimitsConditionEnum cond)
        {
            switch (cond)
            {
                case ComposerLimitsConditionEnum.And:
                    return "and";
                case ComposerLimitsConditionEnum.Or:
                    return "or";
                default:
                    throw new ArgumentOutOfRangeException(nameof(cond), cond, null);
            }
        }
        
    }
}
