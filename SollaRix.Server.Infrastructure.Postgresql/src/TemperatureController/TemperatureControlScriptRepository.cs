/*
 * Holds the temperature control scripts and seeds the built-in ones through migrations. The
 * migration list first creates the table and then seeds one built-in Lua script. It next strips
 * two settling keys from stored settings JSON, seeds a second script, and writes that second
 * script again under the same Id. Lookups by name go through the base repository's field search,
 * and Dispose releases nothing.
 */
using SollaRix.Server.Domain.Chambers.ChamberControlScripts;
using SollaRix.Server.Domain.Chambers.Models;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Server.Database;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Infrastructure.Postgresql.TemperatureController;

public class TemperatureControlScriptRepository : BaseRepository<TemperatureControlScript>,
    ITemperatureControlScriptRepository, IMigrationProvider
{
    /// <summary>
    /// Used only by the migration actions to log progress.
    /// </summary>
    private readonly ILogger<TemperatureControlScriptRepository> _logger;

    public TemperatureControlScriptRepository(ILogger<TemperatureControlScriptRepository> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// The SQL in the settling migration names this table literally, so a rename must change both.
    /// </summary>
    protected override string TableName => "temperature_control_scripts";

    /// <summary>
    /// Expression-bodied, so every access builds a fresh list of new Migration objects; each entry
    /// is labelled by its Version string.
    /// </summary>
    public IList<Migration> Migrations =>
    [
        new()
        {
            Version = "2024-12-20-Init-Temperature-Control-Scripts",
            Action = async (transaction) =>
            {
                _logger.LogInformation("Creating {TableName} if not exist", TableName);
                await transaction.CreateTableIfNotExistsAsync(TableName).ConfigureAwait(false);
            }
        },
        new()
        {
            Version = "2024-12-21-Temperature-Control-Scripts",
            Action = async (transaction) =>
            {
                _logger.LogInformation("Adding S!MPAC script");
                // The Lua relies on the host globals settings, system.Tcp and dump, and sends to
                // the ConnectionString host on port 2049. GetTemperature splits the reply into a
                // signed return code and a number: a reply such as 1¶23.5 gives code 1 and returns
                // 23.5, while any code other than 1 raises a Lua error. SetTemperature raises on a
                // non-1 reply to either of its two messages and otherwise returns true. Limits and
                // specified range both span -40 to 180.
                var script = new TemperatureControlScript
                {
                    Id = Guid.Parse("d15db816-325f-4096-858a-d1638b2ede13"),
                    Name = "S!MPAC for Weiss LabEvent T/64/40/3",
                    Description = "Script to control Weiss climate chamber LabEvent T/64/40/3 using S!MPAC",
                    Lua = @"function GetTemperature()
    --print settings variable to console
    dump(settings, ""settings"")

    --get actual temperature value, details can be found in the S!MPAC simserv manual
    local result = system.Tcp:SendMessage(""99990¶61¶11004¶10001\r"", settings.Connection.ConnectionString, 2049)
    dump(result, ""result"")

    --split response at character '¶'
    local success, value = result:match(""(-?%d+)[\u{00b6}]*(-?[%d%.]*)"")
    dump(success, ""success"") --return code, values other than 1 means error
    dump(value, ""value"") --the temperature

    --check for error
    if tonumber(success) ~= 1 then
        error(""Simpac error: "" .. success)
    end

    --convert value to number
    return tonumber(value)
end

function SetTemperature(temperature)
    dump(settings, ""settings"")

    local setResult = system.Tcp:SendMessage(""99990¶1¶11001¶10001¶"" .. temperature .. ""\r"", settings.Connection.ConnectionString, 2049)
    dump(setResult, ""setResult"")
    if tonumber(setResult) ~= 1 then
        error(""Simpac error: "" .. setResult)
    end

    local startResult = system.Tcp:SendMessage(""14001¶1¶1¶1\r"", settings.Connection.ConnectionString, 2049)
    dump(startResult, ""startResult"")
    if tonumber(startResult) ~= 1 then
        error(""Simpac error: "" .. startResult)
    end

    return true
end",
                    Settings = new TemperatureControllerScriptSettings
                    {
                        MinTemperature = -40,
                        MaxTemperature = 180,
                        MinSpecifiedTemperature = -40,
                        MaxSpecifiedTemperature = 180
                    },
                    IsBuiltin = true,
                };
                // The fixed Id means every run of this action addresses the same record.
                await CreateOrUpdateAsync(script, transaction).ConfigureAwait(false);
            }
        },
        new()
        {
            Version = "2025-01-16-Temperature-Control-Scripts-No-Settling",
            Action = async (transaction) =>
            {
                // Replaces each matching row's settings object with a copy lacking
                // stabilizationPeriodInMinutes and stabilizationTemperatureDifference. For
                // example, settings of maxTemperature 100 and stabilizationPeriodInMinutes 5
                // become just maxTemperature 100. Only rows whose settings hold the first key are
                // touched, and removing an absent key leaves the object as it is.
                const string updateQuery = @"UPDATE temperature_control_scripts
SET value = jsonb_set(
    value,
    '{settings}',
    (
        ((value->'settings')::jsonb - 'stabilizationPeriodInMinutes') - 'stabilizationTemperatureDifference'
    )
)
WHERE
    (value->'settings')::jsonb ? 'stabilizationPeriodInMinutes';";

                await transaction.SimpleSqlAsync(updateQuery).ConfigureAwait(false);
            }
        },
        new()
        {
            Version = "2025-02-18-Temperature-Control-Script-Bcw",
            Action = async (transaction) =>
            {
                _logger.LogInformation("Adding BCW script");
                // The Lua opens a TcpClient to the ConnectionString host on port 9000 and closes
                // it through defer. Each exchange reads twice into one 1024-byte buffer: the first
                // read returns the reply length as Latin1 text, and the second reads that many
                // bytes. The wire uses kelvin, so setting 25 sends 298.15, and a reply whose third
                // colon field is 298.15 yields 25. SetTemperature returns false only when the
                // reply is exactly Error followed by CRLF. Only the Min and Max limits are set, 4
                // to 100.
                var script = new TemperatureControlScript
                {
                    Id = Guid.Parse("bf7fdd6b-f0d3-449f-929f-d1ff481710c4"),
                    Name = "BCW T4.x for Binder KT E6.1",
                    Description = "Script to control Binder KT E6.1 climate chambers using BCW",
                    Lua = @"import ('System.Net.Sockets', 'System.Net.Sockets')
import ('System.Runtime', 'System.Text')
import ('System.Runtime', 'System')

local function SendAndReceiveMessage(message)
    dump(settings, ""settings"")
    local encoding = Encoding.Latin1

    local client = TcpClient(settings.Connection.ConnectionString, 9000)

    -- defer ensures the client is closed after GetTemperature/SetTemperature returns,
    defer(function() client:Close() end)

    local stream = client:GetStream()
    stream.ReadTimeout = 10000
    stream.WriteTimeout = 10000

    -- Send the message
    local dataToSend = encoding:GetBytes(message)
    stream:Write(dataToSend, 0, dataToSend.Length)

    -- Receive the number of bytes to read
    local buffer = Byte[1024]
    local bytesRead = stream:Read(buffer, 0, 1024)
    local bytesToRead = encoding:GetString(buffer, 0, bytesRead)

    -- Receive the response
    stream:Read(buffer, 0, tonumber(bytesToRead))
    local result = encoding:GetString(buffer, 0, tonumber(bytesToRead))
    dump(result, ""result"")

    return result
end

function GetTemperature()
    local result = SendAndReceiveMessage(""CANIDGetValue:11400080\r\n"")
    local temperature = result:match(""[^:]*:[^:]*:(-?[%d%.]*)\r\n"")
    dump(temperature, ""temperature"")
    temperature = temperature - 273.15
    return tonumber(temperature)
end

function SetTemperature(temperature)
    temperature = temperature + 273.15
    local result = SendAndReceiveMessage(""CANIDWriteValue:114000C0:"" .. temperature .. ""\r\n"")

    if result == ""Error\r\n"" then
        return false
    end

    return true
end",
                    Settings = new TemperatureControllerScriptSettings
                    {
                        MinTemperature = 4,
                        MaxTemperature = 100
                    },
                    IsBuiltin = true
                };

                // Writes under the fixed Id that the later migration also targets.
                await CreateOrUpdateAsync(script, transaction).ConfigureAwait(false);
            }
        },
        new()
        {
            Version = "2026-03-05-Temperature-Control-Script-Bcw-Fix-GPF",
            Action = async (transaction) =>
            {
                _logger.LogInformation("Updating BCW script: replacing pcall/raw TcpClient with defer pattern to prevent NLua GPF crash");
                // Carries the earlier seed's Id and name, so it addresses that same record rather
                // than a new one.
                var script = new TemperatureControlScript
                {
                    Id = Guid.Parse("bf7fdd6b-f0d3-449f-929f-d1ff481710c4"),
                    Name = "BCW T4.x for Binder KT E6.1",
                    Description = "Script to control Binder KT E6.1 climate chambers using BCW",
                    Lua = @"import ('System.Net.Sockets', 'System.Net.Sockets')
import ('System.Runtime', 'System.Text')
import ('System.Runtime', 'System')

local function SendAndReceiveMessage(message)
    dump(settings, ""settings"")
    local encoding = Encoding.Latin1

    local client = TcpClient(settings.Connection.ConnectionString, 9000)

    -- defer ensures the client is closed after GetTemperature/SetTemperature returns,
    defer(function() client:Close() end)

    local stream = client:GetStream()
    stream.ReadTimeout = 10000
    stream.WriteTimeout = 10000

    -- Send the message
    local dataToSend = encoding:GetBytes(message)
    stream:Write(dataToSend, 0, dataToSend.Length)

    -- Receive the number of bytes to read
    local buffer = Byte[1024]
    local bytesRead = stream:Read(buffer, 0, 1024)
    local bytesToRead = encoding:GetString(buffer, 0, bytesRead)

    -- Receive the response
    stream:Read(buffer, 0, tonumber(bytesToRead))
    local result = encoding:GetString(buffer, 0, tonumber(bytesToRead))
    dump(result, ""result"")

    return result
end

function GetTemperature()
    local result = SendAndReceiveMessage(""CANIDGetValue:11400080\r\n"")
    local temperature = result:match(""[^:]*:[^:]*:(-?[%d%.]*)\r\n"")
    dump(temperature, ""temperature"")
    temperature = temperature - 273.15
    return tonumber(temperature)
end

function SetTemperature(temperature)
    temperature = temperature + 273.15
    local result = SendAndReceiveMessage(""CANIDWriteValue:114000C0:"" .. temperature .. ""\r\n"")

    if result == ""Error\r\n"" then
        return false
    end

    return true
end",
                    Settings = new TemperatureControllerScriptSettings
                    {
                        MinTemperature = 4,
                        MaxTemperature = 100
                    },
                    IsBuiltin = true
                };

                await CreateOrUpdateAsync(script, transaction).ConfigureAwait(false);
            }
        }
    ];

    /// <summary>
    /// Searches by the Name field and keeps the first match. It returns null when nothing matches,
    /// and when several scripts share the name only the first one the base returns is given back.
    /// </summary>
    public async Task<TemperatureControlScript?> LoadByNameAsync(string name, SharedTransaction transaction)
    {
        return (await LoadAllByFieldValueAsync(nameof(TemperatureControlScript.Name), name, transaction)
            .ConfigureAwait(false)).FirstOrDefault();
    }

    /// <summary>
    /// Empty: the repository owns nothing that needs releasing.
    /// </summary>
    public void Dispose()
    {
    }
}
