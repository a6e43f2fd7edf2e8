/*
 * Holds two Lua scripts as string constants. Each script defines GetTemperature and SetTemperature
 * for a temperature controller reached over TCP at settings.Connection.ConnectionString. Both
 * scripts log values through dump and parse numeric replies with Lua patterns.
 */
namespace SollaRix.Server.Infrastructure.Postgresql.TemperatureController;

public static class TemperatureControllerScripts
{
    /// <summary>
    /// GetTemperature treats the leading integer of the reply as a return code and the number after
    /// the ¶ separators as the value, raising an error unless the code is 1. SetTemperature sends
    /// two messages in turn, the first carrying the temperature, and raises an error if either
    /// reply is not 1, so the second is never sent after a failed first.
    /// </summary>
    public const string Simpac = @"function GetTemperature()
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
end";

    /// <summary>
    /// The helper opens a new connection on port 9000 for each call and closes it through defer. It
    /// parses the first read as the reply length, then keeps reading until that many bytes arrive
    /// or a read returns 0. The device value is in kelvin: GetTemperature subtracts 273.15 and
    /// SetTemperature adds it, so 25 is sent as 298.15. SetTemperature returns false only when the
    /// reply is exactly Error followed by CRLF.
    /// </summary>
    public const string Bcw = @"import ('System.Net.Sockets', 'System.Net.Sockets')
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
    local total = tonumber(bytesToRead)
    local received = 0
    while received < total do
        local n = stream:Read(buffer, received, total - received)
        if n == 0 then
            break
        end
        received = received + n
    end
    local result = encoding:GetString(buffer, 0, received)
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
end";
}
