/*
 * Registers a process-wide Dapper type handler so that Dictionary<string, string> values are
 * written as JSON text and read back from JSON, which suits jsonb columns.
 */
using Dapper;
using System.Collections.Generic;
using System.Data;
using SollaRix.Server.Utils.Common.Json;

namespace SollaRix.Server.Infrastructure.Postgresql.ScriptExecutions;

public static class CustomDapperMapper
{
    /// <summary>
    /// Dapper's handler registry is global, so this must run before any query binds or maps such a
    /// dictionary.
    /// </summary>
    public static void RegisterTypeHandlers()
    {
        SqlMapper.AddTypeHandler(new JsonbToDictionaryTypeHandler());
    }

    private class JsonbToDictionaryTypeHandler : SqlMapper.TypeHandler<Dictionary<string, string>>
    {
        public override void SetValue(IDbDataParameter parameter, Dictionary<string, string> value)
        {
            // The dictionary is serialized with the application's JSON options and sent as a
            // string parameter.
            parameter.Value = value.SerializeWithApplicationOptions();
            parameter.DbType = DbType.String;
        }

        public override Dictionary<string, string> Parse(object value)
        {
            // If ToString yields null, the text becomes an empty JSON object, so the result is an
            // empty dictionary.
            return (value.ToString() ?? "{}").DeserializeWithApplicationOptions<Dictionary<string, string>>()!;
        }
    }
}
