-- Runtime check of a script (LuaScriptChecker.CheckRunTime): the firmware's "ec" functions as
-- plain stand-ins, then the script found in the global "script" runs once.
local seconds = 0
local inputs = {}
ec = setmetatable({}, { __index = function() return function() return nil end end })
function ec.print(severity, message) print(message) end
function ec.GetSeconds() return seconds end
function ec.ResetSeconds() seconds = 0 end
function ec.GetInputVariable(key) return inputs[key] end
function ec.SetInputVariable(key, value) inputs[key] = value end
function ec.SetOutputVariable(...) return select(select("#", ...), ...) end
function ec.RequestTemperature() return 25.0 end
function ec.SelfCal() return true end
function ec.EEPROM_WriteTag() return true end
function ec.EEPROM_WriteCal() return true end
function ec.Exit() return false end
function Pause() end
function Resume() end

local chunk = assert(load(script, "script", "t"))
chunk()
