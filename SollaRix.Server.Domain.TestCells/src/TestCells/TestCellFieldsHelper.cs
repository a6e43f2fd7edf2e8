/*
 * Derives the editable composition fields of a cell build from the capabilities reported for its
 * test cell. FillCellBuildFields first assembles a candidate list, a name field plus whatever
 * fields each capability contributes. It then merges that list into the build's existing fields by
 * definition key and copies in values proposed by the cell group for matching keys. Finally it
 * writes the result back sorted by position. ClearCellBuildFields resets the composition to no
 * fields at all, so a later fill starts from the candidates alone.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.TestCells.Extensions;
using SollaRix.Server.Domain.TestCells.TestCells.Models;

namespace SollaRix.Server.Domain.TestCells.TestCells;

public static class TestCellFieldsHelper
{
    /// <summary>
    /// Replaces the composition's field set with an empty array.
    /// </summary>
    public static void ClearCellBuildFields(TestCell testCell, CellBuild cellBuild)
    {
        cellBuild.Composition.Fields = Array.Empty<IDynamicField>();
    }

    /// <summary>
    /// The composition is reassigned only at the very end, so an unknown capability that throws
    /// inside the switch leaves the build's fields as they were.
    /// </summary>
    public static void FillCellBuildFields(TestCell testCell, CellBuild cellBuild, IDynamicField[] proposedFieldsFromCellGroup)
    {
        var fields = new List<IDynamicField>();
        var capabilities = testCell.GetCapabilitiesAndTypeName().Capabilities;
        // Positions decide the final order. The name field takes 0, then every capability takes a
        // 1000-wide slot starting at 100, and a weight field sits 10 above its main field; for
        // capabilities [Electrode1, Electrode2] this gives Electrode1 100, Weight1 110, Electrode2
        // 1100, Weight2 1110.
        var fieldPosition = 0;

        fields.Add(new StringDynamicField(
            new DynamicFieldDefinition("CellBuildName", "Name", "Cell", string.Empty, fieldPosition ),
            string.Empty,
            false));
        fieldPosition += 100;

        foreach (var capability in capabilities)
        {
            switch (capability)
            {
                case TestCellCapabilityEnum.Independent:
                    break;
                case TestCellCapabilityEnum.Electrode1Plunger:
                    break;
                case TestCellCapabilityEnum.Electrode2Plunger:
                    break;
                case TestCellCapabilityEnum.AngleCompensation:
                    break;
                case TestCellCapabilityEnum.BridgeAux:
                    break;
                case TestCellCapabilityEnum.BridgeReference:
                    break;
                case TestCellCapabilityEnum.TemperatureProbe:
                    break;
                case TestCellCapabilityEnum.DualElectrodeSpring:
                    break;
                case TestCellCapabilityEnum.DualInsulator:
                    break;
                case TestCellCapabilityEnum.SingleInsulator:
                    break;
                case TestCellCapabilityEnum.ReferenceElectrode:
                    break;
                // The kind and the device features of a cell (pat, press, button, script, network
                // outage, ...) bring no composition field either.
                case TestCellCapabilityEnum.Pat or TestCellCapabilityEnum.Press or TestCellCapabilityEnum.Force
                    or TestCellCapabilityEnum.LowForce or TestCellCapabilityEnum.Ecd or TestCellCapabilityEnum.QSTest
                    or TestCellCapabilityEnum.Temperature or TestCellCapabilityEnum.Humidity or TestCellCapabilityEnum.Button
                    or TestCellCapabilityEnum.ExecuteScript or TestCellCapabilityEnum.Anodizing or TestCellCapabilityEnum.ApplyRemoveButtons
                    or TestCellCapabilityEnum.NetworkOutage or TestCellCapabilityEnum.MainNetworkOutage or TestCellCapabilityEnum.Storage
                    or TestCellCapabilityEnum.HighPower or TestCellCapabilityEnum.CardEdgePowerAdapter or TestCellCapabilityEnum.SCAdapters
                    or TestCellCapabilityEnum.FCT or TestCellCapabilityEnum.MEMS or TestCellCapabilityEnum.QSFP or TestCellCapabilityEnum.VCSEL:
                    break;
                case TestCellCapabilityEnum.UpperPlunger:

                    fields.Add(new UpperPlungerDynamicField(
                        new DynamicFieldDefinition("UpperPlunger", "Upper Plunger", "Group", string.Empty, fieldPosition),
                        null,
                        false));

                    break;
                case TestCellCapabilityEnum.LowerPlunger:

                    fields.Add(new LowerPlungerDynamicField(
                        new DynamicFieldDefinition("LowerPlunger", "Lower Plunger", "Group", string.Empty, fieldPosition),
                        null,
                        false));

                    break;
                case TestCellCapabilityEnum.ElectrodeR:

                    fields.Add(new ElectrodeDynamicField(
                        new DynamicFieldDefinition("ElectrodeR", "Electrode R", "Group", string.Empty, fieldPosition, null, new DynamicFieldStyle("#000000", true)), 
                        null,
                        false));

                    fields.Add(new DoubleDynamicField(
                        new DynamicFieldDefinition("WeightR", "Electrode Weight R", "Cell", "g", fieldPosition + 10, "mR"), 
                        1.0,
                        false));

                    break;
                case TestCellCapabilityEnum.Electrode2:

                    fields.Add(new ElectrodeDynamicField(
                        new DynamicFieldDefinition("Electrode2", "Electrode 2", "Group", string.Empty, fieldPosition, null, new DynamicFieldStyle("#0000FF", true)),
                        null,
                        false));

                    fields.Add(new DoubleDynamicField(
                        new DynamicFieldDefinition("Weight2", "Electrode Weight 2", "Cell", "g", fieldPosition + 10, "m2"), 
                        1.0,
                        false));

                    break;
                case TestCellCapabilityEnum.Electrode1:

                    fields.Add(new ElectrodeDynamicField(
                        new DynamicFieldDefinition("Electrode1", "Electrode 1", "Group", string.Empty, fieldPosition, null, new DynamicFieldStyle("#FF0000", true)),
                        null,
                        false));

                    fields.Add(new DoubleDynamicField(
                        new DynamicFieldDefinition("Weight1", "Electrode Weight 1", "Cell", "g", fieldPosition + 10, "m1"), 
                        1.0,
                        false));

                    break;
                case TestCellCapabilityEnum.InsulationSleeve:

                    fields.Add(new InsulationSleeveDynamicField(
                        new DynamicFieldDefinition("InsulationSleeve", "Insulation Sleeve", "Group", string.Empty, fieldPosition, null, new DynamicFieldStyle(null, true)),
                        null,
                        null,
                        false));

                    // Shares the WeightR key with the ElectrodeR case, so when both capabilities
                    // are present the merge below keeps only the WeightR field that reaches it
                    // first.
                    fields.Add(new DoubleDynamicField(
                        new DynamicFieldDefinition("WeightR", "Electrode Weight R", "Cell", "g", fieldPosition + 10, "mR"),
                        1.0,
                        false));

                    break;
                case TestCellCapabilityEnum.SealingRing:

                    fields.Add(new SealingRingDynamicField(
                        new DynamicFieldDefinition("SealingRing", "Sealing Ring", "Group", string.Empty, fieldPosition),
                        null,
                        false));
                    break;
                case TestCellCapabilityEnum.Electrolyte:

                    fields.Add(new ElectrolyteDynamicField(
                        new DynamicFieldDefinition("Electrolyte", "Electrolyte", "Group", string.Empty, fieldPosition),
                        null,
                        false));

                    break;
                // These three capabilities all produce the same SchematicTestCellSetup key, so a
                // cell with more than one of them ends up with a single setup field, the one from
                // the earliest capability.
                case TestCellCapabilityEnum.ChamberWithPickups:
                    fields.Add(IndirectlyConnectedTestCellSetupOptionDynamicFieldHelper.Create(new DynamicFieldDefinition("SchematicTestCellSetup", "Test Cell Setup", "Cell", string.Empty, fieldPosition), null, false));
                    break;
                case TestCellCapabilityEnum.CapacitorWithPickups:
                    fields.Add(IndirectlyConnectedTestCellSetupOptionDynamicFieldHelper.Create(new DynamicFieldDefinition("SchematicTestCellSetup", "Test Cell Setup", "Cell", string.Empty, fieldPosition), null, false));
                    break;
                case TestCellCapabilityEnum.EquivalentCircuit:
                    fields.Add(IndirectlyConnectedTestCellSetupOptionDynamicFieldHelper.Create(new DynamicFieldDefinition("SchematicTestCellSetup", "Test Cell Setup", "Cell", string.Empty, fieldPosition), null, false));
                    break;
                // Any capability value not listed above aborts the whole fill with an exception.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Runs for every capability, including those that added no field, so a capability's
            // slot depends on how many capabilities precede it in the list.
            fieldPosition += 1000;
        }

        // Existing fields come first and are never replaced, so a field already in the composition
        // keeps its value and position even when its capability yields a new candidate.
        var result = cellBuild.Composition.Fields.ToList();

        foreach (var field in fields)
        {
            // Checking against result rather than the existing array also drops duplicate keys
            // within the candidate list itself, with the first occurrence winning.
            if (result.All(o => o.Definition.Key != field.Definition.Key))
            {
                result.Add(field);
            }
        }

        // Proposed values only land on fields whose key is already in the merged list; proposals
        // with any other key are ignored rather than added.
        foreach (var field in proposedFieldsFromCellGroup)
        {
            var destination = result.FirstOrDefault(i => i.Definition.Key == field.Definition.Key);
            // Copies the value into the matched field in place, and that field may be one carried
            // over from the existing composition.
            destination?.CopyValueFrom(field);
        }

        // OrderBy is stable, so fields with equal positions keep their merge order, with existing
        // fields ahead of newly added candidates.
        cellBuild.Composition.Fields = result.OrderBy(i => i.Definition.Position).ToArray();
    }
}
