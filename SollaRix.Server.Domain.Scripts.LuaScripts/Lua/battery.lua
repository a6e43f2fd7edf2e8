-- Battery model of a simulated channel: open-circuit voltage over the state of charge (linear
-- between the points of battery.ocv), an internal resistance, and charge counted in
-- ampere-seconds. Positive current charges.
battery = {
  capacity = 3600,      -- As
  soc = 0.5,            -- 0..1
  r = 0.05,             -- Ohm
  ocv = { { 0.0, 3.0 }, { 1.0, 4.2 } },
}

function battery.OpenCircuitVoltage(soc)
  local points = battery.ocv
  if soc <= points[1][1] then return points[1][2] end
  for k = 2, #points do
    local a, b = points[k - 1], points[k]
    if soc <= b[1] then
      return a[2] + (b[2] - a[2]) * (soc - a[1]) / (b[1] - a[1])
    end
  end
  return points[#points][2]
end

function battery.Voltage(i)
  return battery.OpenCircuitVoltage(battery.soc) + (i or 0) * battery.r
end

-- Applies the current i for dt seconds and returns the terminal voltage.
function battery.Step(i, dt)
  battery.soc = math.min(1, math.max(0, battery.soc + (i or 0) * dt / battery.capacity))
  return battery.Voltage(i)
end
