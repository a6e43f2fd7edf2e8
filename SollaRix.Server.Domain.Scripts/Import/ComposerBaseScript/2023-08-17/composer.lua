-- Base script of composed scripts (plainest working form). The server writes the composer's steps
-- into the configuration section (stepconf, safetylimits) and the masses into the weight section;
-- this part runs them on the firmware loop: OnBeat(t) each beat, the current in sim.i (A), the
-- voltage in sim.v (V). A limit group ends its step with SwitchNext(), SwitchTo(n) or IncLoops.
-- Steps count from 1 (composer scripts) or from 0 (composers of the event-sourced generation).
sim = sim or { t = 0, i = 0, v = 0 }

-- weight section --
m1 = m1 or 1.0
m2 = m2 or 1.0
-- end of weight section --

-- configuration section --
safetylimits = { V12_min = 0, V12_max = 5, i = 0.1 }
stepconf = { [1] = { step_type = "Rest", record = { V12 = 0.001, V1R = 0.001, V2R = 0.001, i = 0.00001, t = 1 }, limits = { [0] = function(limit) if step_t > 1 then SwitchNext() end end } } }
-- end of configuration section --

step, step_t, step_start, Qstep_abs, Qcd_abs = stepconf[0] and 0 or 1, 0, 0, 0, 0
i, i12, i1R, i2R, V1R, V2R, dV12_dt_abs = 0, 0, 0, 0, 0, 0, 0
V12 = sim.v
local next_step, last_row = nil, nil
local loops = {}

function SwitchTo(n) next_step = n end
function SwitchNext() next_step = step + 1 end
function IncLoops(limit) limit.loops = (limit.loops or 0) + 1 end
function AddProgress(percent) ec.SetScriptProgress(0, step, percent) end

local function set_point(conf, t)
  local r = battery and battery.r or 1
  local ocv = battery and battery.OpenCircuitVoltage(battery.soc) or V12
  if conf.step_type == "CC" or conf.step_type == "GEIS" then return conf.i end
  if conf.step_type == "CV" or conf.step_type == "PEIS" then return (conf.v - ocv) / r end
  if conf.step_type == "VS" then return (conf.v + (conf.slope or 0) * t - ocv) / r end
  return 0
end

local function record(conf, t)
  local rec = conf.record or {}
  local due = last_row == nil or t - last_row.t >= (rec.t or 1) or math.abs(V12 - last_row.v) >= (rec.V12 or math.huge)
    or math.abs(i12 - last_row.i) >= (rec.i or math.huge)
  if due then
    last_row = { t = t, v = V12, i = i12 }
    ec.WriteOutputData("Output.txt", true, "t", "s", t, "step", "", step, "step_t", "s", step_t, "V12", "V", V12, "i12", "A", i12)
  end
end

function OnBeat(t)
  local conf = stepconf[step]
  if conf == nil then return false end
  step_t = t - step_start
  V12, i, i12 = sim.v, sim.i, sim.i
  Qstep_abs = Qstep_abs + math.abs(i12) * (sim.dt or 1)
  local v_out = safetylimits.V12_max > safetylimits.V12_min and (V12 < safetylimits.V12_min or V12 > safetylimits.V12_max)
  if v_out or (safetylimits.i > 0 and math.abs(i12) > safetylimits.i + 1e-12) then
    ec.print(2, "Safety limit reached in step " .. step)
    return false
  end
  record(conf, t)
  loops[step] = loops[step] or {}
  for k, check in pairs(conf.limits or {}) do
    loops[step][k] = loops[step][k] or { loops = 0 }
    if next_step == nil then check(loops[step][k]) end
  end
  if next_step ~= nil then
    step, step_start, Qstep_abs, next_step = next_step, t, 0, nil
    ec.SetScriptProgress(0, step, 0)
  end
  conf = stepconf[step]
  if conf == nil then return false end
  sim.i = set_point(conf, step_t)
  if sim.i ~= sim.i then sim.i = 0 end
  return true
end
