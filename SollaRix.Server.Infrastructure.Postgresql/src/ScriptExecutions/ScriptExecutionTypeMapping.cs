using System.ComponentModel;
using System.Reflection;
using Dapper;
using SollaRix.Server.Domain.Measurements.Models;

namespace SollaRix.Server.Infrastructure.Postgresql.ScriptExecutions;

/// <summary>
/// Maps the columns of the output lines table onto ScriptExecutionOutputLine by the [Description]
/// names of its properties, and the values JSON onto its dictionary.
/// </summary>
public static class ScriptExecutionTypeMapping
{
    public static void SetTypeMapping()
    {
        CustomDapperMapper.RegisterTypeHandlers();
        SqlMapper.SetTypeMap(typeof(ScriptExecutionOutputLine), new CustomPropertyTypeMap(typeof(ScriptExecutionOutputLine),
            (type, column) => type.GetProperties().FirstOrDefault(p => p.GetCustomAttribute<DescriptionAttribute>()?.Description == column)!));
    }
}
