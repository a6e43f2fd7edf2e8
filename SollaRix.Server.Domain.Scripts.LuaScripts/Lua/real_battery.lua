-- Values of a real lithium-ion coin cell (about 5 mAh) in place of battery.lua's defaults.
battery.capacity = 18   -- As (5 mAh)
battery.r = 10          -- Ohm
battery.ocv = {
  { 0.00, 3.00 }, { 0.05, 3.45 }, { 0.10, 3.55 }, { 0.20, 3.65 }, { 0.40, 3.75 },
  { 0.60, 3.85 }, { 0.80, 4.00 }, { 0.95, 4.12 }, { 1.00, 4.20 },
}
