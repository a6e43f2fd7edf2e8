/*
 * Turns a ComposerScriptContent into Lua source that sets mass variables, an estimated number of
 * step transitions, safety limits and a stepconf table keyed by step number. GenerateLuaStepConfig
 * orders the steps and, for each one, emits type-specific fields through
 * GenerateStepTypeConfigurationLua and its per-type helpers. For steps that are not off, it also
 * emits record thresholds and a limits table of Lua functions built by GenerateLuaLimits and
 * GenerateLuaChecks. EstimateTotalSteps walks the step graph through CalculateFollowing, and every
 * level of that recursion shares one dictionary of remaining loop counts per limit group.
 */
using System.Text;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.Domain.Scripts.ComposerContents.ComposerLuaGenerators;

public class ComposerLuaGenerator
{
	/// <summary>
	/// Steps are sorted by StepNumber, so stepconf entries come out in number order whatever the
	/// list order is. Each entry is joined with ",\n" and indented one tab inside the stepconf
	/// braces.
	/// </summary>
	public string GenerateLuaStepConfig(ComposerScriptContent composer)
	{
		var stepConfigurations = composer.Steps
			.OrderBy(i => i.StepNumber)
			.Select(step =>
			{
				// Voltage and current deltas pass through FromMilliToSi, while the time delta is
				// written as given in seconds.
				var recordingCondition = step.StepRecordingCriteria;
				var config = $$"""
							record = { V12 = {{recordingCondition.DeltaV12MilliVolt.FromMilliToSi().ToLuaNumberString()}}, V1R = {{recordingCondition.DeltaV1RMilliVolt.FromMilliToSi().ToLuaNumberString()}}, V2R = {{recordingCondition.DeltaV2RMilliVolt.FromMilliToSi().ToLuaNumberString()}}, i = {{recordingCondition.DeltaIMilliAmpere.FromMilliToSi().ToLuaNumberString()}}, t = {{recordingCondition.DeltaTimeSeconds.ToLuaNumberString()}} },
							limits = {
							{{GenerateLuaLimits(step.Limits).JoinBy(",\n").Indent("\t")}}
							}
							""";

				// An off step gets only its step_type line. Every other type also gets the record
				// and limits fields built above.
				return step.TypeConfiguration as StepTypeOffConfiguration is not null
					? $$"""
					   [{{step.StepNumber}}] = {
					   {{GenerateStepTypeConfigurationLua(step.TypeConfiguration, step).Indent("\t")}}
					   }
					   """
					: $$"""
					   [{{step.StepNumber}}] = {
					   {{GenerateStepTypeConfigurationLua(step.TypeConfiguration, step).Indent("\t")}}
					   {{config.Indent("\t")}}
					   }
					   """;
			});

		var numberOfSteps = EstimateTotalSteps(composer);

		// Each mass keeps an existing Lua value if one is set, otherwise takes the input variable,
		// and falls back to 1.0. The relative-current postfixes " * m1" and " * m2" rely on these
		// values.
		return $$"""
		m1 = m1 or ec.GetInputVariable("m1") or 1.0
		m2 = m2 or ec.GetInputVariable("m2") or 1.0
		mR = mR or ec.GetInputVariable("mR") or 1.0

		step_transitions_estimated = {{numberOfSteps}}
		safetylimits = { V12_min = {{composer.SafetyLimits.MinLimitV12.ToLuaNumberString()}}, V12_max = {{composer.SafetyLimits.MaxLimitV12.ToLuaNumberString()}}, i = {{composer.SafetyLimits.LimitMilliI.FromMilliToSi().ToLuaNumberString()}} }
		stepconf =
		{
		{{stepConfigurations.JoinBy(",\n").Indent("\t")}}
		}
		""";
	}

	/// <summary>
	/// The walk starts at the first step in list order, not at the lowest StepNumber. With no steps
	/// it returns 0.
	/// </summary>
	private int EstimateTotalSteps(ComposerScriptContent composer)
	{
		if (!composer.Steps.Any())
		{
			return 0;
		}

		// Limit groups are keyed by instance, so two groups with equal contents still keep
		// separate loop counters.
		var stack = new Dictionary<ComposerLimitGroup, int>(ReferenceEqualityComparer.Instance);
		return CalculateFollowing(composer, composer.Steps.First(), stack, 0);
	}

	/// <summary>
	/// Returns 1 for this step plus the counts of every branch reached from it, so several jump
	/// groups on one step add their branches together. The shared dictionary holds how many jumps
	/// each group still has left along the current path.
	/// </summary>
	public int CalculateFollowing(ComposerScriptContent composer, ComposerStep step, IDictionary<ComposerLimitGroup, int> stack, int depth)
	{
		// The depth cap stops endless revisits, so paths deeper than 20 add nothing and the result
		// is a lower bound for long scripts.
		if (depth > 20)
		{
			return 0;
		}

		// Only groups with a jump target take part, and loop counts are clamped to at most 1000.
		// GetStep throws if the target number matches no step or several steps.
		var limits = step.Limits
			.Where(i => i.Then?.Step is not null)
			.Select(g => (g, Math.Min(g.Then.Loops, 1000), step: GetStep(composer, g.Then.Step!.Value)))
			.ToList();

		var count = 1;

		foreach (var (group, loops, nextStep) in limits)
		{
			// The first visit seeds loops - 1. For Loops = 3 the seed is 2: the visits go 2 (jump
			// back, store 1), 1 (jump back, store 0), then 0 (remove the group and continue past
			// this step). That is two jumps back and one exit. Loops of 0 or 1 seed -1 or 0 and
			// exit at once.
			if (!stack.ContainsKey(group))
			{
				stack[group] = loops - 1;
			}

			if (stack.TryGetValue(group, out var loopsRemaining))
			{
				if (loopsRemaining <= 0)
				{
					// Removing the entry lets a later pass through this step, for example from an
					// outer loop, start the count again.
					stack.Remove(group);
					// Picks the first step in list order whose number is greater, which is not
					// always the next number if the list is unsorted.
					var followingStep = composer.Steps.FirstOrDefault(i => i.StepNumber > step.StepNumber);
					if (followingStep != null)
					{
						count += CalculateFollowing(composer, followingStep, stack, depth + 1);
					}
				}
				else
				{
					stack[group] = loopsRemaining - 1;
					count += CalculateFollowing(composer, nextStep, stack, depth + 1);
				}
			}
		}

		// A step with no jump groups simply continues to the following step.
		if (!limits.Any())
		{
			var followingStep = composer.Steps.FirstOrDefault(i => i.StepNumber > step.StepNumber);
			if (followingStep != null)
			{
				count += CalculateFollowing(composer, followingStep, stack, depth + 1);
			}
		}

		return count;
	}

	private ComposerStep GetStep(ComposerScriptContent composer, int step)
	{
		// Single throws when the number is missing or duplicated.
		return composer.Steps.Single(i => i.StepNumber == step);
	}

	private string GenerateStepTypeConfigurationLua(IStepTypeConfiguration stepTypeConfiguration, ComposerStep step)
	{
		// Off and rest steps emit only step_type. An unknown configuration type throws
		// ArgumentOutOfRangeException.
		return stepTypeConfiguration switch
		{
			StepTypeConstantCurrentConfiguration cc => GenerateCc(cc, step),
			StepTypeConstantVoltageConfiguration cv => GenerateCv(cv, step),
			StepTypeOffConfiguration o => $"step_type = \"{o.ToLuaStepType()}\",",
			StepTypeRestConfiguration r => $"step_type = \"{r.ToLuaStepType()}\",",
			StepTypePEISConfiguration peis => GeneratePEIS(peis, step),
			StepTypeGEISConfiguration geis => GenerateGEIS(geis, step),
			StepTypeVoltageScanConfiguration vs => GenerateVs(vs, step),
			_ => throw new ArgumentOutOfRangeException(nameof(stepTypeConfiguration)),
		};
	}

	/// <summary>
	/// For example, CurrentSetUnit.PerMass1 gets no prefix, since the default branch returns empty,
	/// and gets the postfix " * m1". The line is then "i = &lt;converted value&gt; * m1".
	/// </summary>
	private static string GenerateCc(StepTypeConstantCurrentConfiguration configuration, ComposerStep step)
	{
		var relativeCurrent = GenerateRelativeCurrentLuaAdditionPrefix(configuration);
		var weightBasedPartLuaAddition = GenerateWeightBasedCurrentLuaAdditionPostfix(configuration.Current.SetUnit);
		return $"""
						  step_type = "{configuration.ToLuaStepType()}",
						  i = {relativeCurrent}{configuration.Current.CurrentMilliAmpere.FromMilliToSi().ToLuaNumberString()}{weightBasedPartLuaAddition},
						  con = "{configuration.Current.CurrentSelection.ToLuaConnectionMode()}",
						  range = "{step.CurrentRange.ToLuaRange()}",
						  diffcap_dV = 0.001,
						  bw = "{step.Bandwidth.ToLuaBandwidth()}",
						  """;
	}

	/// <summary>
	/// The voltage is written without FromMilliToSi, unlike the current values.
	/// </summary>
	private static string GenerateCv(StepTypeConstantVoltageConfiguration configuration, ComposerStep step)
	{
		var relativeVoltage = GenerateRelativeVoltageLuaAdditionPrefix(configuration);
		var generateCv = $"""
						  step_type = "{configuration.ToLuaStepType()}",
						  v = {relativeVoltage}{configuration.Voltage.Voltage.ToLuaNumberString()},
						  con = "{configuration.Voltage.VoltageSelection.ToLuaConnectionMode()}",
						  range = "{step.CurrentRange.ToLuaRange()}",
						  bw = "{step.Bandwidth.ToLuaBandwidth()}",
						  """;
		var dynamicSignalLuaConfiguration = configuration.Voltage.ToLuaChargeDischarge();

		// The cd line is appended only when ToLuaChargeDischarge returns non-blank text.
		if (!string.IsNullOrWhiteSpace(dynamicSignalLuaConfiguration))
		{
			generateCv = $"""
						  {generateCv}
						  cd = "{dynamicSignalLuaConfiguration}",
						  """;
		}

		return generateCv;
	}

	/// <summary>
	/// Only the amplitude is converted from millivolts. The frequencies are written as given, and
	/// the remaining EIS fields are fixed constants.
	/// </summary>
	private static string GeneratePEIS(StepTypePEISConfiguration configuration, ComposerStep step)
	{
		var relativeVoltage = GenerateRelativeVoltageLuaAdditionPrefix(configuration.Voltage.SetUnit, configuration.Voltage.VoltageSelection);
		var generatePeis = $"""
							step_type = "{configuration.ToLuaStepType()}",
							v = {relativeVoltage}{configuration.Voltage.Voltage.ToLuaNumberString()},
							con = "{configuration.Voltage.VoltageSelection.ToLuaConnectionMode()}",
							range = "{step.CurrentRange.ToLuaRange()}",
							bw = "{step.Bandwidth.ToLuaBandwidth()}",
							eis_amplitude = {configuration.AmplitudeMilliVolts.FromMilliToSi().ToLuaNumberString()},
							eis_fstart = {configuration.FrequencyScanFromHz.ToLuaNumberString()},
							eis_fend = {configuration.FrequencyScanToHz.ToLuaNumberString()},
							eis_fcount_per_ordermagnitude = {configuration.FrequencyPerDecadeHz.ToLuaNumberString()},
							eis_ordermagnitude = 10,
							eis_averages = 1,
							eis_precycles = 1,
							eis_record_waveform_below_frequency = 1,
							eis_apply_drift_correction = 1,
							""";
		var dynamicSignalLuaConfiguration = configuration.Voltage.ToLuaChargeDischarge();

		if (!string.IsNullOrWhiteSpace(dynamicSignalLuaConfiguration))
		{
			generatePeis = $"""
							{generatePeis}
							cd = "{dynamicSignalLuaConfiguration}",
							""";
		}

		return generatePeis;
	}

	private static string GenerateGEIS(StepTypeGEISConfiguration configuration, ComposerStep step)
	{
		var relativeCurrent = GenerateRelativeCurrentLuaAdditionPrefix(configuration.Current.SetUnit, configuration.Current.CurrentSelection);
		var weightBasedPartLuaAddition = GenerateWeightBasedCurrentLuaAdditionPostfix(configuration.Current.SetUnit);
		// GenerateAmplitudeLimit either returns an empty string or starts with a newline, so its
		// text lands on its own line after eis_amplitude.
		return $"""
							step_type = "{configuration.ToLuaStepType()}",
							i = {relativeCurrent}{configuration.Current.CurrentMilliAmpere.FromMilliToSi().ToLuaNumberString()}{weightBasedPartLuaAddition},
							con = "{configuration.Current.CurrentSelection.ToLuaConnectionMode()}",
							range = "{step.CurrentRange.ToLuaRange()}",
							bw = "{step.Bandwidth.ToLuaBandwidth()}",
							eis_amplitude = {configuration.AmplitudeMilliAmpere.FromMilliToSi().ToLuaNumberString()},{GenerateAmplitudeLimit(configuration)}
							eis_fstart = {configuration.FrequencyScanFromHz.ToLuaNumberString()},
							eis_fend = {configuration.FrequencyScanToHz.ToLuaNumberString()},
							eis_fcount_per_ordermagnitude = {configuration.FrequencyPerDecadeHz.ToLuaNumberString()},
							eis_ordermagnitude = 10,
							eis_averages = 1,
							eis_precycles = 1,
							eis_record_waveform_below_frequency = 1,
							eis_apply_drift_correction = 1,
							""";
	}

	/// <summary>
	/// The start voltage is written as given, while the slew rate is converted from millivolts per
	/// second.
	/// </summary>
	private static string GenerateVs(StepTypeVoltageScanConfiguration configuration, ComposerStep step)
	{
		var relativeVoltage = GenerateRelativeVoltageLuaAdditionPrefix(configuration.SetUnit, configuration.VoltageSelection);
		return $"""
						  step_type = "{configuration.ToLuaStepType()}",
						  v = {relativeVoltage}{configuration.StartScanAtVoltage.ToLuaNumberString()},
						  slope = {configuration.SlewRateMilliVoltPerSecond.FromMilliToSi().ToLuaNumberString()},
						  con = "{configuration.VoltageSelection.ToLuaConnectionMode()}",
						  range = "{step.CurrentRange.ToLuaRange()}",
						  diffcap_dV = 0.001,
						  bw = "{step.Bandwidth.ToLuaBandwidth()}",
						  """;
	}

	private static string GenerateAmplitudeLimit(StepTypeGEISConfiguration geis)
	{
		// None and any unlisted value emit nothing. Each adapt option emits one limit line for the
		// matching voltage.
		return geis.AmplitudeAdaptionSelection switch
		{
			AmplitudeAdaptionSelection.None => "",
			AmplitudeAdaptionSelection.AdaptV12 => $"\ngeis_limit_V12_amplitude = {geis.AmplitudeAdaptionMilliVolt.FromMilliToSi().ToLuaNumberString()},",
			AmplitudeAdaptionSelection.AdaptV1R => $"\ngeis_limit_V1R_amplitude = {geis.AmplitudeAdaptionMilliVolt.FromMilliToSi().ToLuaNumberString()},",
			AmplitudeAdaptionSelection.AdaptV2R => $"\ngeis_limit_V2R_amplitude = {geis.AmplitudeAdaptionMilliVolt.FromMilliToSi().ToLuaNumberString()},",
			_ => "",
		};
	}

	private static string GenerateRelativeCurrentLuaAdditionPrefix(StepTypeConstantCurrentConfiguration step)
	{
		return GenerateRelativeCurrentLuaAdditionPrefix(step.Current.SetUnit, step.Current.CurrentSelection);
	}

	/// <summary>
	/// Only Relative adds a prefix naming the last step's current. Absolute, PerMass and other
	/// units get none. An unsupported selection under Relative throws NotSupportedException.
	/// </summary>
	private static string GenerateRelativeCurrentLuaAdditionPrefix(CurrentSetUnit unit, CurrentSelection selection)
	{
		return unit switch
		{
			CurrentSetUnit.Absolute => string.Empty,
			CurrentSetUnit.Relative => selection switch
			{
				CurrentSelection.BipotentiostatI12 => "i12_last_step + ",
				CurrentSelection.GalvanoIReference1R => "i1R_last_step + ",
				CurrentSelection.GalvanoIReference2R => "i2R_last_step + ",
				_ => throw new NotSupportedException($"Current selection not supported: {selection}"),
			},
			_ => string.Empty,
		};
	}

	private static string GenerateRelativeVoltageLuaAdditionPrefix(StepTypeConstantVoltageConfiguration onfiguration)
	{
		return GenerateRelativeVoltageLuaAdditionPrefix(onfiguration.Voltage.SetUnit, onfiguration.Voltage.VoltageSelection);
	}

	/// <summary>
	/// Potentiostat V1 and V2 reuse the V1R and V2R last-step variables. Only Relative adds a
	/// prefix.
	/// </summary>
	private static string GenerateRelativeVoltageLuaAdditionPrefix(VoltageSetUnit unit, VoltageSelection selection)
	{
		return unit switch
		{
			VoltageSetUnit.Absolute => string.Empty,
			VoltageSetUnit.Relative => selection switch
			{
				VoltageSelection.BipotentiostatV12 => "V12_last_step + ",
				VoltageSelection.GalvanoVReference1R => "V1R_last_step + ",
				VoltageSelection.PotentiostatV1 => "V1R_last_step + ",
				VoltageSelection.GalvanoVReference2R => "V2R_last_step + ",
				VoltageSelection.PotentiostatV2 => "V2R_last_step + ",
				_ => throw new NotSupportedException($"Voltage selection not supported: {selection}"),
			},
			_ => string.Empty,
		};
	}

	private static string GenerateWeightBasedCurrentLuaAdditionPostfix(CurrentSetUnit currentSetUnit)
	{
		return currentSetUnit switch
		{
			CurrentSetUnit.PerMass1 => " * m1",
			CurrentSetUnit.PerMass2 => " * m2",
			_ => string.Empty,
		};
	}

	/// <summary>
	/// The Lua keys are zero-based positions in the array. There are three forms of limit function.
	/// With no target the step switches to the next one. With Loops 0 it always jumps to the
	/// target. Otherwise it calls IncLoops and jumps back while limit.loops is below Then.Loops.
	/// </summary>
	private IEnumerable<string> GenerateLuaLimits(ComposerLimitGroup[] stepLimits)
	{
		for (var index = 0; index < stepLimits.Length; index++)
		{
			var stepLimit = stepLimits[index];
			var groupLimits = GenerateLuaChecks(stepLimit.Limits);
			var then = stepLimit.Then;
			if (then is null || then.Step == null)
			{
				yield return $"[{index}] = function(limit) if {groupLimits} then SwitchNext() end end";
				continue;
			}

			if (stepLimit.Then.Loops == 0)
			{
				yield return $"[{index}] = function(limit) if {groupLimits} then SwitchTo({stepLimit.Then.Step}) end end";
				continue;
			}

			// When the loop count is reached, limit.loops is reset to 0 before SwitchNext, so a
			// later entry into this step starts counting afresh.
			yield return $"""
						[{index}] = function(limit) if {groupLimits} then
								IncLoops(limit)
								if limit.loops < {stepLimit.Then.Loops} then SwitchTo({stepLimit.Then.Step}) else limit.loops = 0 SwitchNext() end
							end end
						""";
		}
	}

	/// <summary>
	/// The first limit's operator is never used. For limits A, B (and), C (or) the result is "A and
	/// B or C", which Lua evaluates as "(A and B) or C".
	/// </summary>
	private string GenerateLuaChecks(ComposerLimit[] groupLimits)
	{
		var builder = new StringBuilder();
		for (var i = 0; i < groupLimits.Length; i++)
		{
			var limit = groupLimits[i];
			if (i != 0)
			{
				builder.Append($" {limit.LogicalOperator.ToLuaLogicalOperator()} ");
			}

			builder.Append(limit.ToLuaComparison());
		}

		return builder.ToString();
	}
}
