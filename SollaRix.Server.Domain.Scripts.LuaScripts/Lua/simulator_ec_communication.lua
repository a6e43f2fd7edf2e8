-- The firmware's "ec" functions in the simulator: each one hands on to the runner,
-- LuaFirmwareScriptRunner, which the host sets as the global "simulator".
-- An ec function the simulator does not know logs a warning and returns nil.

local function json_string(s)
  s = tostring(s or "")
  s = s:gsub('[%c"\\]', function(c)
    if c == '"' then return '\\"' end
    if c == '\\' then return '\\\\' end
    return string.format("\\u%04x", c:byte())
  end)
  return '"' .. s .. '"'
end

local function value_text(v)
  if v == nil then return "" end
  if type(v) == "boolean" then return v and "true" or "false" end
  return tostring(v)
end

ec = setmetatable({}, {
  __index = function(_, name)
    return function()
      simulator:Print(1, "ec." .. name .. " is not simulated")
      return nil
    end
  end
})

function ec.print(severity, message)
  simulator:Print(severity, value_text(message))
end

function ec.write(fileName, record, data)
  simulator:Write(fileName, record and true or false, value_text(data))
end

-- header: a list of { Name = ..., Unit = ..., FieldType = ... }; the runner reads it as
-- comma-separated JSON objects.
function ec.Write_CSV_Header(fileName, header)
  local items = {}
  for _, column in ipairs(header) do
    local fields = { '"Name":' .. json_string(column.Name) }
    if column.Unit then fields[#fields + 1] = '"Unit":' .. json_string(column.Unit) end
    if column.FieldType then fields[#fields + 1] = '"FieldType":' .. json_string(column.FieldType) end
    items[#items + 1] = "{" .. table.concat(fields, ",") .. "}"
  end
  simulator:Write_CSV_Header(fileName, table.concat(items, ","))
end

-- data: a list of values or a tab-separated string
function ec.Write_CSV_Data(fileName, record, data)
  if type(data) == "table" then
    local values = {}
    for k = 1, #data do values[k] = value_text(data[k]) end
    data = table.concat(values, "\t")
  end
  simulator:Write_CSV_Data(fileName, record and true or false, value_text(data))
end

-- ec.WriteOutputData(fileName, record, name, unit, value, name, unit, value, ...): writes the
-- header when the columns differ from the file's last ones, then the row.
local outputHeaders = {}
function ec.WriteOutputData(fileName, record, ...)
  local args = table.pack(...)
  local header, values, names = {}, {}, {}
  for k = 1, args.n, 3 do
    header[#header + 1] = { Name = args[k], Unit = args[k + 1] }
    names[#names + 1] = tostring(args[k]) .. "[" .. tostring(args[k + 1]) .. "]"
    values[#values + 1] = args[k + 2]
  end
  local signature = table.concat(names, "\t")
  if outputHeaders[fileName] ~= signature then
    outputHeaders[fileName] = signature
    ec.Write_CSV_Header(fileName, header)
  end
  ec.Write_CSV_Data(fileName, record, values)
end

function ec.GetInputVariable(key)
  local value = simulator:GetInputVariable(key)
  return tonumber(value) or value
end


function ec.SetOutputVariable(...) return simulator:SetOutputVariable(...) end
function ec.SetScriptExecutionState(state) simulator:SetScriptExecutionState(state) end
function ec.SetScriptProgress(cycle, step, progress) simulator:SetScriptProgress(cycle, step, progress) end
function ec.RequestTemperature(...) return simulator:RequestTemperature(...) end
function ec.SelfCal(...) return simulator:SelfCal(...) end
function ec.EEPROM_WriteTag(...) return simulator:EEPROM_WriteTag(...) end
function ec.EEPROM_WriteCal(...) return simulator:EEPROM_WriteCal(...) end
function ec.Filter(...) simulator:Filter(...) end
function ec.SetRecordingCriteria(v12, v1R, v2R, i, t) simulator:SetRecordingCriteria(v12, v1R, v2R, i, t) end
function ec.Exit() return simulator:Exit() end
