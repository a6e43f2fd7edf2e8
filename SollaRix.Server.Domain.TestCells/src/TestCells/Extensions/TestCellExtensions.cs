/*
 * Turns a test cell into a TestCellDto and works out its capability list and numeric cell type.
 * ToDto calls GetCapabilitiesAndTypeName, then joins the cell with the builds, experiment map and
 * script executions it is given, keeping only the entries whose cell id matches.
 * GetCapabilitiesAndTypeName picks a private helper by the PatButton's CellType, and each helper
 * picks a fixed capability array and type by variant number. Most unknown variants fall back to
 * the generic set, while an unknown cell type or QS variant yields an empty set with type 0.
 */
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.TestCells.CrossDomain;
using SollaRix.Server.Domain.TestCells.TestCells.Models;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.Domain.TestCells.TestCells.Extensions;

public static class TestCellExtensions
{
    /// <summary>
    /// The builds, experiment dictionary and executions may cover many cells; each is filtered here
    /// by testCell.Id, so one shared batch can be passed for every cell. Each build is paired with
    /// the first execution that has the same cell id and build number, or null when none matches.
    /// Builds are sorted by BuildNumber after conversion. With empty arrays, Builds is empty and
    /// IsTesting is false.
    /// </summary>
    public static TestCellDto ToDto(this TestCell testCell , CellBuild[] cellBuilds , ChannelReferenceDto? channelReferenceDto, 
        IDictionary<Guid, CellGroupReference> nonFreedExperiments , LastScriptExecution[] lastScriptExecutions)
    {
        var (capabilities , patCellType) = testCell.GetCapabilitiesAndTypeName();
        // The experiment is looked up by the cell's Id. When the lookup gives null, the ?. skips
        // ToDto and leaves Experiment null, which also makes InUse false.
        var experiment = nonFreedExperiments.TryGetValueOrDefault(testCell.Id, null )?.ToDto();
        
        return new TestCellDto
        {
            Id = testCell.Id,
            MainType = testCell.MainType,
            PatCellType = patCellType,
            CellTag = testCell.CellTag,
            Capabilities = capabilities,
            HasPatButton = testCell.PatButton != null,
            Builds = cellBuilds
                    .Where(cellBuild => cellBuild.TestCellId == testCell.Id)
                    .Select(cellBuild => cellBuild.ToDto(lastScriptExecutions
                        .FirstOrDefault(lastScriptExecution => lastScriptExecution.CellBuildNumber == cellBuild.BuildNumber
                                                               && lastScriptExecution.TestCellId == cellBuild.TestCellId)))
                    .OrderBy(cellBuildDto => cellBuildDto.BuildNumber).ToArray(),
            Experiment = experiment,
            InUse = experiment != null ,
            Assignment = channelReferenceDto,
            PatButton = testCell.PatButton,
            IsTesting = lastScriptExecutions.Any(lastScriptExecution =>
                lastScriptExecution.TestCellId == testCell.Id && lastScriptExecution.IsRunning)
        };
    }

    /// <summary>
    /// Accepts any IWithPatButton, not only TestCell. The capability set and type come from the
    /// PatButton's CellType and CellVariant, or from MainType when there is no button.
    /// </summary>
    public static (TestCellCapabilityEnum[] Capabilities, TestCellPatCellType PatCellType) GetCapabilitiesAndTypeName(
        this IWithPatButton testCell )
    {
        // Without a PatButton only MainType decides: a Pat main type gets the variant-0 Pat set
        // with type 1, and any other main type gets the generic set with type 0.
        if (testCell.PatButton == null)
        {
            return testCell.MainType == TestCellMainType.Pat
                ? AddPatCellCapabilities(0 )
                : AddGenericCellCapabilities() ;
        }

        var variant = testCell.PatButton.CellVariant;

        // CellType is cast to PatCellTypeEnum. A value outside the listed members reaches the
        // discard arm and returns an empty capability array with type 0, whereas an unknown
        // variant usually gets the generic set. For example, CellType Adapters with variant 3
        // yields MEMS, ApplyRemoveButtons, ExecuteScript and Button with type 9.
        return (PatCellTypeEnum)testCell.PatButton.CellType switch
        {
            PatCellTypeEnum.Pat => AddPatCellCapabilities(variant),
            PatCellTypeEnum.Press => AddPatCellPressCapabilities(variant),
            PatCellTypeEnum.Force => AddPatCellForceCapabilities(variant),
            PatCellTypeEnum.Gas => AddPatCellGasCapabilities(variant),
            PatCellTypeEnum.ECD => AddEcd4Capabilities(variant),
            PatCellTypeEnum.QS => AddQsTestCellCapability(variant ) ,
            PatCellTypeEnum.Adapters => AddAdapterCapabilities(variant) ,
            PatCellTypeEnum.Opto10kHz => AddOpto10Capabilities(variant) ,
            _ => ([], (TestCellPatCellType)0)
        };

    }

    /// <summary>
    /// Used for button-less cells whose MainType is not Pat, and by every helper except the QS one
    /// for variants it does not list. It returns five capabilities and type 0.
    /// </summary>
    private static (TestCellCapabilityEnum[] Capabilities, TestCellPatCellType PatCellType) AddGenericCellCapabilities()
    {
        return ([TestCellCapabilityEnum.Button, TestCellCapabilityEnum.ExecuteScript, 
            TestCellCapabilityEnum.NetworkOutage, TestCellCapabilityEnum.ApplyRemoveButtons, TestCellCapabilityEnum.MainNetworkOutage], (TestCellPatCellType)0);
    }

    /// <summary>
    /// Only variant 0 is recognised, giving seven capabilities and type 1. The button-less Pat path
    /// calls this with 0 directly, so it always gets this set.
    /// </summary>
    private static (TestCellCapabilityEnum[] Capabilities, TestCellPatCellType PatCellType) AddPatCellCapabilities(int variant)
    {
        return variant switch
        {
            0 => ([TestCellCapabilityEnum.Pat, TestCellCapabilityEnum.Temperature, TestCellCapabilityEnum.Button,
                TestCellCapabilityEnum.ExecuteScript, TestCellCapabilityEnum.Anodizing, TestCellCapabilityEnum.ApplyRemoveButtons,
                TestCellCapabilityEnum.Humidity], (TestCellPatCellType)1),
            _ => AddGenericCellCapabilities()
        };
    }

    /// <summary>
    /// Variant 0 is the Pat set with Press added in front, giving eight capabilities and type 2.
    /// </summary>
    private static (TestCellCapabilityEnum[] Capabilities, TestCellPatCellType PatCellType) AddPatCellPressCapabilities(int variant)
    {
        return variant switch
        {
            0 => ([TestCellCapabilityEnum.Press, TestCellCapabilityEnum.Pat, TestCellCapabilityEnum.Temperature, TestCellCapabilityEnum.Button, 
                TestCellCapabilityEnum.ExecuteScript, TestCellCapabilityEnum.Anodizing, TestCellCapabilityEnum.ApplyRemoveButtons,
                TestCellCapabilityEnum.Humidity], (TestCellPatCellType)2 ),
            _ => AddGenericCellCapabilities()
        };
    }
    
    /// <summary>
    /// Variant 0 extends the press set with Force and LowForce, giving ten capabilities and type 3.
    /// </summary>
    private static (TestCellCapabilityEnum[] Capabilities, TestCellPatCellType PatCellType) AddPatCellForceCapabilities(int variant)
    {
        return variant switch
        {
            0 => ([TestCellCapabilityEnum.Press, TestCellCapabilityEnum.Force, TestCellCapabilityEnum.LowForce, 
                TestCellCapabilityEnum.Pat, TestCellCapabilityEnum.Temperature, TestCellCapabilityEnum.Button, 
                TestCellCapabilityEnum.ExecuteScript, TestCellCapabilityEnum.Anodizing, TestCellCapabilityEnum.ApplyRemoveButtons,
                TestCellCapabilityEnum.Humidity], 
                (TestCellPatCellType)3 ),
            _ => AddGenericCellCapabilities()
        };
    }

    /// <summary>
    /// Only variants 7 and 8 are handled, so a gas cell with variant 0 gets the generic set.
    /// Variant 8 differs from 7 only by the extra Press capability and yields type 24 instead of
    /// 23.
    /// </summary>
    private static (TestCellCapabilityEnum[] Capabilities, TestCellPatCellType PatCellType) AddPatCellGasCapabilities(int variant)
    {
        return variant switch
        {
            7 => ([ TestCellCapabilityEnum.Pat, TestCellCapabilityEnum.Temperature, TestCellCapabilityEnum.Button, 
                    TestCellCapabilityEnum.ExecuteScript, TestCellCapabilityEnum.Anodizing, TestCellCapabilityEnum.ApplyRemoveButtons,
                    TestCellCapabilityEnum.Humidity ], 
                (TestCellPatCellType)23 ),
            8 => ([TestCellCapabilityEnum.Pat, TestCellCapabilityEnum.Temperature, TestCellCapabilityEnum.Button, 
                    TestCellCapabilityEnum.ExecuteScript, TestCellCapabilityEnum.Anodizing, TestCellCapabilityEnum.ApplyRemoveButtons,
                    TestCellCapabilityEnum.Humidity, TestCellCapabilityEnum.Press] , (TestCellPatCellType)24 ),
            _ => AddGenericCellCapabilities()
        };
    }
    /// <summary>
    /// Variant 0 combines Press, Ecd and LowForce with the button, script and network-outage
    /// capabilities. It has no Pat or Temperature and yields type 4.
    /// </summary>
    private static (TestCellCapabilityEnum[] Capabilities, TestCellPatCellType PatCellType) AddEcd4Capabilities(int variant)
    {
        return variant switch
        {
            0 => ([TestCellCapabilityEnum.Press, TestCellCapabilityEnum.Ecd, TestCellCapabilityEnum.LowForce, 
                TestCellCapabilityEnum.ApplyRemoveButtons, TestCellCapabilityEnum.ExecuteScript, TestCellCapabilityEnum.NetworkOutage,
                TestCellCapabilityEnum.Button], (TestCellPatCellType)4),
            _ => AddGenericCellCapabilities()
        };
    }


    /// <summary>
    /// Variant 0 has only the four common control capabilities: apply/remove buttons, script,
    /// network outage and button. It yields type 5.
    /// </summary>
    private static (TestCellCapabilityEnum[] Capabilities, TestCellPatCellType PatCellType) AddOpto10Capabilities(int variant)
    {
        return variant switch
        {
            0 => ([TestCellCapabilityEnum.ApplyRemoveButtons, TestCellCapabilityEnum.ExecuteScript ,
                TestCellCapabilityEnum.NetworkOutage , TestCellCapabilityEnum.Button ],
                (TestCellPatCellType)5 ),
            _ => AddGenericCellCapabilities()
        };
    }

    /// <summary>
    /// Variants 0 to 8 each add one distinguishing capability to the common controls and map in
    /// order to types 6 to 14. Variants 1 to 5 omit NetworkOutage. Variants 7 and 8 return the same
    /// capability list and differ only in type, 13 versus 14.
    /// </summary>
    private static (TestCellCapabilityEnum[] Capabilities, TestCellPatCellType PatCellType) AddAdapterCapabilities(int variant)
    {
        return variant switch
        {
            0 => ([TestCellCapabilityEnum.Storage, TestCellCapabilityEnum.ApplyRemoveButtons, 
                TestCellCapabilityEnum.ExecuteScript , TestCellCapabilityEnum.NetworkOutage , TestCellCapabilityEnum.Button ],
                (TestCellPatCellType)6 ),
            1 => ([ TestCellCapabilityEnum.FCT , TestCellCapabilityEnum.ApplyRemoveButtons ,
                TestCellCapabilityEnum.ExecuteScript , TestCellCapabilityEnum.Button ], (TestCellPatCellType)7),
            2 => ([ TestCellCapabilityEnum.VCSEL , TestCellCapabilityEnum.ApplyRemoveButtons ,
                TestCellCapabilityEnum.ExecuteScript , TestCellCapabilityEnum.Button ], (TestCellPatCellType)8),
            3 => ([ TestCellCapabilityEnum.MEMS , TestCellCapabilityEnum.ApplyRemoveButtons ,
                TestCellCapabilityEnum.ExecuteScript , TestCellCapabilityEnum.Button ], (TestCellPatCellType)9 ),
            4 => ([ TestCellCapabilityEnum.QSFP , TestCellCapabilityEnum.ApplyRemoveButtons ,
                TestCellCapabilityEnum.ExecuteScript , TestCellCapabilityEnum.Button ], (TestCellPatCellType)10 ),
            5 => ([ TestCellCapabilityEnum.HighPower , TestCellCapabilityEnum.ApplyRemoveButtons ,
                TestCellCapabilityEnum.ExecuteScript , TestCellCapabilityEnum.Button ], (TestCellPatCellType)11 ),
            6 => ([TestCellCapabilityEnum.ApplyRemoveButtons ,
                TestCellCapabilityEnum.ExecuteScript , TestCellCapabilityEnum.NetworkOutage , TestCellCapabilityEnum.Button ,
                TestCellCapabilityEnum.CardEdgePowerAdapter] , (TestCellPatCellType)12 ),
            7 => ([TestCellCapabilityEnum.ApplyRemoveButtons ,
                TestCellCapabilityEnum.ExecuteScript , TestCellCapabilityEnum.NetworkOutage , TestCellCapabilityEnum.Button ,
                TestCellCapabilityEnum.SCAdapters] , (TestCellPatCellType)13 ),
            8 => ([TestCellCapabilityEnum.ApplyRemoveButtons ,
                TestCellCapabilityEnum.ExecuteScript , TestCellCapabilityEnum.NetworkOutage , TestCellCapabilityEnum.Button ,
                TestCellCapabilityEnum.SCAdapters] , (TestCellPatCellType)14 ),
            _ => AddGenericCellCapabilities()
        };
    }

    /// <summary>
    /// Every listed variant yields the single QSTest capability, and only the type differs.
    /// Variants 0 to 7 map to types 15 to 22, and variant 8 maps to 25; types 23 and 24 come from
    /// the gas mapping. Unlisted variants return an empty array with type 0 rather than the generic
    /// set.
    /// </summary>
    private static (TestCellCapabilityEnum[] Capabilities, TestCellPatCellType PatCellType) AddQsTestCellCapability(int variant)
    {
        return variant switch
        {
            0 => ([ TestCellCapabilityEnum.QSTest ] , (TestCellPatCellType)15 ),
            1 => ([ TestCellCapabilityEnum.QSTest ] , (TestCellPatCellType)16 ),
            2 => ([ TestCellCapabilityEnum.QSTest ] , (TestCellPatCellType)17 ),
            3 => ([ TestCellCapabilityEnum.QSTest ] , (TestCellPatCellType)18 ),
            4 => ([ TestCellCapabilityEnum.QSTest ] , (TestCellPatCellType)19 ),
            5 => ([ TestCellCapabilityEnum.QSTest ] , (TestCellPatCellType)20 ),
            6 => ([ TestCellCapabilityEnum.QSTest ] , (TestCellPatCellType)21 ),
            7 => ([ TestCellCapabilityEnum.QSTest ] , (TestCellPatCellType)22 ),
            8 => ([ TestCellCapabilityEnum.QSTest ] , (TestCellPatCellType)25 ),
            _ => ([] , (TestCellPatCellType)0) 
        };
    }
}
