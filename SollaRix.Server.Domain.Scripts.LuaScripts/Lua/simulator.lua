-- The simulated firmware loop. The runner calls Beat() once per scheduler pass while the script
-- is Running or Resumed; each beat is sim.dt seconds of script time. The script sets the current
-- in sim.i (A) and reads sim.t (s), sim.v (V) and battery.soc. A script that defines OnBeat(t)
-- runs until OnBeat returns false; without OnBeat the script finishes after its first beat.
sim = { t = 0, dt = 1, i = 0 }
sim.v = battery.Voltage(sim.i)

function ec.GetSeconds() return sim.t end
function ec.ResetSeconds() sim.t = 0 end

function Beat()
  sim.t = sim.t + sim.dt
  sim.v = battery.Step(sim.i, sim.dt)
  if type(OnBeat) ~= "function" or OnBeat(sim.t) == false then
    ec.SetScriptExecutionState("Finished")
  end
end

-- Sent by the server as commands during a run.
function Pause() ec.SetScriptExecutionState("Paused") end
function Resume() ec.SetScriptExecutionState("Resumed") end

ec.SetScriptExecutionState("Running")
