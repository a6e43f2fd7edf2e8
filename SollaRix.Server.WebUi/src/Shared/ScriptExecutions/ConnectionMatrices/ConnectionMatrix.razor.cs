/*
 * Draws an SVG schematic of a two-electrode test cell with an optional reference electrode R. It
 * highlights the voltage and current that the selected Connection measures and animates the
 * current arrows. BuildRenderTree picks one of two layouts from TestCellSetup: side-to-side, or
 * stacked with electrode 1 on top only for Normal and electrode 2 on top for every other setup.
 * The Upper/Lower members translate electrodes 1 and 2 into diagram positions, and the Connection
 * switches decide which arrows are drawn and which lines get the active style. OnParametersSet
 * hashes the parameters and sets a one-shot flag that ShouldRender consumes, so after the first
 * render a new render happens only when a hashed value changed.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Shared.Controls.Disgnostics;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Globalization;

namespace SollaRix.Server.WebUi.Shared.ScriptExecutions.ConnectionMatrices
{
	public class ConnectionMatrix : ComponentBase
	{
		/// <summary>
		/// Set by Rerender when the hashed parameters change and cleared by ShouldRender, so it
		/// permits exactly one render per change.
		/// </summary>
		private bool _shouldRender;
		/// <summary>
		/// Hash of the parameter values recorded at the last change; it is 0 until the first
		/// parameters arrive.
		/// </summary>
		private int _hashCode;

		/// <summary>
		/// Only the Normal setup puts electrode 1 on top; SideToSide and the default SideByside
		/// both give false, so in side-to-side mode the "upper" members describe electrode 2 on the
		/// right and the "lower" members electrode 1 on the left.
		/// </summary>
		private bool Electrode1IsTop => TestCellSetup == SchematicTestCellSetup.Normal;

		private bool IsSideToSide => TestCellSetup == SchematicTestCellSetup.SideToSide;

		[Parameter]
		public string Electrode1Name { get; set; }

		[Parameter]
		public string Electrode2Name { get; set; }

		[Parameter]
		public string ElectrodeRName { get; set; }

		/// <summary>
		/// Not a [Parameter] and not part of NewHashCode; when false, both layouts leave out the R
		/// label, the R lines and the electrode-voltage arrows with their labels.
		/// </summary>
		public bool HasElectrodeR { get; set; } = true;

		[Parameter]
		public SchematicTestCellSetup TestCellSetup { get; set; } = SchematicTestCellSetup.SideByside;

		private string V12Label => "V12";

		/// <summary>
		/// In ideal world should be inverted (side to side) but for UI purposes
		/// is show like as it is
		/// </summary>
		private string UpperCurrentName
		{
			// Side-to-side always names electrode 2 here; in the stacked layout the label follows
			// whichever electrode is on top, and its ↓ matches the upper arrow, which points down
			// for non-negative currents.
			get
			{
				if (IsSideToSide)
					return "i2R↓";

				if (Electrode1IsTop)
					return "i1R↓";

				return "i2R↓";
			}
		}

		/// <summary>
		/// In ideal world should be inverted (side to side) but for UI purposes
		/// is show like as it is
		/// </summary>
		private string LowerCurrentName
		{
			// Stacked labels use ↑ to match the lower arrow, which points up for non-negative
			// currents; the glyph is fixed text and does not change when a negative current flips
			// the drawn arrow.
			get
			{
				if (IsSideToSide)
					return "i1R↓";

				if (Electrode1IsTop)
					return "i2R↑";

				return "i1R↑";
			}
		}

		private string TotalCurrentName
		{
			// Side-to-side carries no glyph because BuildSideToSide adds a separate → text;
			// stacked follows the top electrode, e.g. Normal gives "i12↓".
			get
			{
				if (IsSideToSide)
					return "i12";

				if (!Electrode1IsTop)
					return "i12↑";

				return "i12↓";
			}
		}

		/// <summary>
		/// In ideal world should be inverted (side to side) but for UI purposes
		/// is show like as it is
		/// </summary>
		private string UpperName
		{
			// Digit shown beside the top plate and used to build the "V1R"/"V2R" labels; LowerName
			// always returns the other digit.
			get
			{
				if (!Electrode1IsTop)
					return "2";

				return "1";
			}
		}

		/// <summary>
		/// In ideal world should be inverted (side to side) but for UI purposes
		/// is show like as it is
		/// </summary>
		private string LowerName
		{
			get
			{
				if (!Electrode1IsTop)
					return "1";

				return "2";
			}
		}

		private string UpperElectrodeName
		{
			get
			{
				if (!Electrode1IsTop)
					return Electrode2NameInternal;

				return Electrode1NameInternal;
			}
		}

		private string LowerElectrodeName
		{
			get
			{
				if (!Electrode1IsTop)
					return Electrode1NameInternal;

				return Electrode2NameInternal;
			}
		}

		private string Electrode1NameInternal
		{
			get
			{
				// Null becomes an empty string before Trim, which would throw on a null reference.
				return (Electrode1Name ?? "").Trim().LimitLength(10);
			}
		}

		private string Electrode2NameInternal
		{
			get
			{
				return (Electrode2Name ?? "").Trim().LimitLength(10);
			}
		}

		/// <summary>
		/// Electrode 1 is always red and electrode 2 blue; UpperColor and LowerColor only follow
		/// whichever electrode sits in that position.
		/// </summary>
		private string UpperColor
		{
			get
			{
				if (!Electrode1IsTop)
					return "blue";

				return "red";
			}
		}

		private string LowerColor
		{
			get
			{
				if (!Electrode1IsTop)
					return "red";

				return "blue";
			}
		}

		/// <summary>
		/// Shown indifferent if i12 is top or bottom
		/// As has to be inverted in the back when top/bottom electrodes
		/// </summary>
		private bool I12Visible
		{
			get
			{
				// The I12, I1R and I2R case sets share no Connection value, so at most one current
				// arrow is drawn at a time; this is what lets the layouts put different current
				// labels at the same coordinates.
				switch (Connection)
				{
					case ConnectionMatrixViewModelOptions.I12:
					case ConnectionMatrixViewModelOptions.V12_I12:
					case ConnectionMatrixViewModelOptions.V1R_I12:
					case ConnectionMatrixViewModelOptions.V2R_I12:
						return true;
					default:
						return false;
				}
			}
		}

		private bool I1RVisible
		{
			get
			{
				switch (Connection)
				{
					case ConnectionMatrixViewModelOptions.I1R:
					case ConnectionMatrixViewModelOptions.V1R_I1R:
						return true;
					default:
						return false;
				}
			}
		}

		private bool I2RVisible
		{
			get
			{
				switch (Connection)
				{
					case ConnectionMatrixViewModelOptions.I2R:
					case ConnectionMatrixViewModelOptions.V2R_I2R:
						return true;
					default:
						return false;
				}
			}
		}

		private bool V1RActive
		{
			get
			{
				// Marks electrode 1's voltage arrow as active; VoltageUpperActive and
				// VoltageLowerActive map it to a position, e.g. Normal with V1R_I12 activates the
				// upper arrow, and side-to-side activates the left one.
				switch (Connection)
				{
					case ConnectionMatrixViewModelOptions.V1R_I12:
					case ConnectionMatrixViewModelOptions.V1R_I1R:
						return true;
					default:
						return false;
				}
			}
		}

		private bool V2RActive
		{
			get
			{
				switch (Connection)
				{
					case ConnectionMatrixViewModelOptions.V2R_I12:
					case ConnectionMatrixViewModelOptions.V2R_I2R:
						return true;
					default:
						return false;
				}
			}
		}

		private bool VoltageUpperActive => Electrode1IsTop ? V1RActive : V2RActive;

		private bool VoltageLowerActive => Electrode1IsTop ? V2RActive : V1RActive;

		private bool I12PointDown => Electrode1IsTop;

		/// <summary>
		/// If overall current negative - invert displayed direction of currents
		/// </summary>
		private bool IsCurrentNegative => I12 < 0 || I1R < 0 || I2R < 0;

		/// <summary>
		/// Formatting with the invariant culture keeps the CSS duration value independent of the
		/// server's culture settings.
		/// </summary>
		private string CurrentAnimationSpeed => GetAnimationSpeedInSeconds().ToString(CultureInfo.InvariantCulture);

		/// <summary>
		/// Normal shows electrode 1's current on the upper arrow; every other setup shows I2R
		/// there, which in side-to-side is the right-hand electrode.
		/// </summary>
		public bool CurrentUpperVisible => Electrode1IsTop ? I1RVisible : I2RVisible;

		public bool CurrentLowerVisible => Electrode1IsTop ? I2RVisible : I1RVisible;

		[Parameter]
		public double I12 { get; set; }

		[Parameter]
		public double I1R { get; set; }

		[Parameter]
		public double I2R { get; set; }

		[Parameter]
		public ConnectionMatrixViewModelOptions Connection { get; set; }

		private int NewHashCode
		{
			get
			{
				// Covers every [Parameter]; HasElectrodeR is not included, so changing only that
				// property sets no render flag.
				return HashCode.Combine(I12, I1R, I2R, Connection, TestCellSetup, Electrode1Name, Electrode2Name, ElectrodeRName);
			}
		}

		private void Rerender()
		{
			// An unchanged hash leaves the flag untouched, so ShouldRender keeps returning false.
			if (_hashCode == NewHashCode)
				return;

			_hashCode = NewHashCode;

			_shouldRender = true;
		}

		protected override bool ShouldRender()
		{
			// Consumes the flag: after one true result, later calls, including those caused by
			// StateHasChanged, return false until Rerender sets it again.
			if (_shouldRender)
			{
				_shouldRender = false;
				return true;
			}

			return false;
		}

		protected override void OnParametersSet()
		{
			Rerender();
		}

		/// <summary>
		/// Takes the first nonzero magnitude among I12, I1R and I2R, in that order, then returns 0
		/// below 0.001 and 1 otherwise. Example: I12 = 0 and I1R = -0.0004 give 0.0004, so 0; I12 =
		/// 0, I1R = 0 and I2R = 0.5 give 1.
		/// </summary>
		private double GetAnimationSpeedInSeconds()
		{
			var maxCurrent = Math.Abs(I12);

			if (maxCurrent == 0)
				maxCurrent = Math.Abs(I1R);

			if (maxCurrent == 0)
				maxCurrent = Math.Abs(I2R);

			if (Math.Abs(maxCurrent) < 0.001d)
				return 0;

			return 1d;
		}

		private string GetAnimationDirection()
		{
			if (IsCurrentNegative)
				return "reverse";

			return "normal";
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Sequence numbers are fixed literals per call site, which Blazor's diffing uses to
			// match frames between renders.
			builder.OpenComponent<RenderCounter>(0);
			builder.AddComponentParameter(1, "Key", "connectionMatrix");
			builder.AddComponentParameter(2, "Data1", (object)Connection);
			builder.AddComponentParameter(3, "Data2", (object)TestCellSetup);
			builder.CloseComponent();
			builder.AddMarkupContent(4, "\n");

			builder.OpenElement(5, "div");
			builder.AddAttribute(6, "class", "cm");
			builder.AddAttribute(7, "style", "max-width: 350px");

			builder.OpenElement(8, "svg");
			builder.AddAttribute(9, "width", "100%");
			builder.AddAttribute(10, "height", "100%");
			builder.AddAttribute(11, "viewBox", "0 0 300 170");
			builder.AddAttribute(12, "xmlns", "http://www.w3.org/2000/svg");

			builder.OpenElement(13, "defs");
			builder.CloseElement();

			// Only V12_I12 activates the V12 line; the electrode voltage lines follow V1RActive
			// and V2RActive mapped to positions.
			var v12Class = GetLineClass(Connection == ConnectionMatrixViewModelOptions.V12_I12);
			var lowerVoltageClass = GetLineClass(VoltageLowerActive);
			var upperVoltageClass = GetLineClass(VoltageUpperActive);

			// The two layouts open regions with different sequence numbers, 14 and 15, so
			// switching setup replaces the drawing instead of matching frames across layouts.
			if (IsSideToSide)
				BuildSideToSide(builder, 14, v12Class, lowerVoltageClass, upperVoltageClass);
			else
				BuildStacked(builder, 15, v12Class, lowerVoltageClass, upperVoltageClass);

			// Closes the svg and then the outer div, the reverse of the order they were opened.
			builder.CloseElement();
			builder.CloseElement();
		}

		private static string GetLineClass(bool active)
		{
			if (active)
				return "cm__line cm__line--active";

			return "cm__line";
		}

		private void BuildSideToSide(RenderTreeBuilder builder, int sequence, string v12Class, string lowerVoltageClass, string upperVoltageClass)
		{
			// Read once so the two electrode arrows and the i12 arrow all flip from the same
			// value.
			var isNegative = IsCurrentNegative;

			// Sequence numbers inside a region restart at 0 independently of the enclosing
			// builder, which is why the helpers can each number from 0.
			builder.OpenRegion(sequence);

			builder.AddMarkupContent(0, "<g id=\"Rect\" transform=\"translate(70, 50)\"><rect class=\"cm__element--battery\" width=\"160\" height=\"60\"></rect></g>");

			AddElectrode(builder, 1, "translate(80, 45)", LowerColor, "50");
			AddText(builder, 2, "cm__text cm__element--electrode-upper", "110", "40", null, LowerName);
			builder.AddMarkupContent(3, "<line class=\"cm__line\" x1=\"105\" y1=\"30\" x2=\"105\" y2=\"45\" stroke=\"black\" stroke-width=\"1\"></line>\n<line class=\"cm__line\" x1=\"30\" y1=\"30\" x2=\"105\" y2=\"30\" stroke=\"black\" stroke-width=\"1\" stroke-dasharray=\"5,2\"></line>");

			if (HasElectrodeR)
			{
				AddElectrodeVoltage(builder, 4, "translate(35,35) scale(1,1)", lowerVoltageClass, LowerColor, "90");
				AddText(builder, 5, "cm__text", "5", "85", "fill: " + LowerColor, "V" + LowerName + "R");
			}

			if (CurrentLowerVisible)
			{
				// The arrowhead points up by default; non-negative current mirrors it with scale
				// -1. The rotation sign flips together with the scale, so the arrow keeps the same
				// slant and only its direction reverses. The right-hand arrow below uses the
				// opposite angle, so the two mirror each other.
				AddCurrentArrow(builder, 6, "translate(112,58) scale(1, " + (isNegative ? "1" : "-1") + ") rotate(" + (isNegative ? "-25" : "25") + ")", "5 22.5", "40");
				AddText(builder, 7, "cm__text cm__element--electrode-lower", "138", "85", "fill:" + LowerColor, LowerCurrentName);
			}

			AddElectrode(builder, 8, "translate(170, 45)", UpperColor, "50");
			builder.AddMarkupContent(9, "<line class=\"cm__line\" x1=\"195\" y1=\"30\" x2=\"195\" y2=\"45\" stroke=\"black\" stroke-width=\"1\"></line>\n<line class=\"cm__line\" x1=\"195\" y1=\"30\" x2=\"270\" y2=\"30\" stroke=\"black\" stroke-width=\"1\" stroke-dasharray=\"5,2\"></line>");
			AddText(builder, 10, "cm__text cm__element--electrode-lower", "180", "40", null, UpperName);

			if (HasElectrodeR)
			{
				AddElectrodeVoltage(builder, 11, "translate(255,35)", upperVoltageClass, UpperColor, "90");
				AddText(builder, 12, "cm__text", "265", "85", "fill: " + UpperColor, "V" + UpperName + "R");
			}

			if (CurrentUpperVisible)
			{
				AddCurrentArrow(builder, 13, "translate(178,58) scale(1, " + (isNegative ? "1" : "-1") + ") rotate(" + (isNegative ? "25" : "-25") + ")", "5 22.5", "40");
				// Shares its label position with the left current; only one of the two can be
				// visible for a given Connection.
				AddText(builder, 14, "cm__text cm__element--electrode-lower", "138", "85", "fill:" + UpperColor, UpperCurrentName);
			}

			if (I12Visible)
			{
				// Rotated by 90 degrees, so the i12 arrow lies horizontally between the two
				// plates; its direction reverses with the sign in the same way as the electrode
				// arrows.
				AddCurrentArrow(builder, 15, "translate(150,50) scale(1, " + (isNegative ? "1" : "-1") + ") rotate(" + (isNegative ? "-90" : "90") + ")", "0 15", "30");

				// Holds whenever this method runs, because BuildRenderTree calls it only in
				// side-to-side mode; the → glyph supplies the direction that TotalCurrentName
				// omits here.
				if (IsSideToSide)
					builder.AddMarkupContent(16, "<text class=\"cm__text cm__element--electrode-lower\" x=\"142\" y=\"77\">→</text>");

				AddText(builder, 17, "cm__text cm__element--electrode-lower", "138", "90", "fill:black", TotalCurrentName);
			}

			// The V12 arrow is built frame by frame so that its class can switch to the active
			// style; its head is at x = 0 and points left.
			builder.OpenElement(18, "g");
			builder.AddAttribute(19, "transform", "translate(125,25) scale(1,1)");
			builder.OpenElement(20, "polygon");
			builder.AddAttribute(21, "class", v12Class);
			builder.AddAttribute(22, "points", "0,5 10,0 10,1.5 2,5 10,8.5 10,10");
			builder.AddAttribute(23, "fill", "black");
			builder.CloseElement();
			builder.OpenElement(24, "line");
			builder.AddAttribute(25, "class", v12Class);
			builder.AddAttribute(26, "x1", "2");
			builder.AddAttribute(27, "y1", "5");
			builder.AddAttribute(28, "x2", "50");
			builder.AddAttribute(29, "y2", "5");
			builder.AddAttribute(30, "stroke-width", "1");
			builder.AddAttribute(31, "stroke", "black");
			builder.CloseElement();
			builder.CloseElement();

			AddText(builder, 32, "cm__text", "140", "25", "fill:black", V12Label);

			// The R plate under the cell and its dashed lead are always drawn in this layout; only
			// the "R" letter depends on HasElectrodeR.
			builder.AddMarkupContent(33, "<g transform=\"translate(125, 105)\"><rect fill=\"black\" width=\"50\" height=\"10\"></rect></g>\n<line class=\"cm__line\" x1=\"150\" y1=\"115\" x2=\"150\" y2=\"130\" stroke=\"black\" stroke-width=\"1\"></line>\n<line class=\"cm__line\" x1=\"30\" y1=\"130\" x2=\"270\" y2=\"130\" stroke=\"black\" stroke-width=\"1\" stroke-dasharray=\"5,2\"></line>");

			if (HasElectrodeR)
				builder.AddMarkupContent(34, "<text class=\"cm__text cm__element--electrodeR\" x=\"180\" y=\"125\">R</text>");

			builder.CloseRegion();
		}

		private void BuildStacked(RenderTreeBuilder builder, int sequence, string v12Class, string lowerVoltageClass, string upperVoltageClass)
		{
			var isNegative = IsCurrentNegative;

			builder.OpenRegion(sequence);

			builder.AddMarkupContent(0, "<g id=\"Rect\" transform=\"translate(10, 40)\"><rect class=\"cm__element--battery\" width=\"150\" height=\"90\"></rect></g>");

			AddElectrode(builder, 1, "translate(35, 35)", UpperColor, "100");
			AddElectrode(builder, 2, "translate(35, 125)", LowerColor, "100");

			builder.AddMarkupContent(3, "<line class=\"cm__line\" x1=\"85\" y1=\"10\" x2=\"285\" y2=\"10\" stroke=\"black\" stroke-width=\"1\" stroke-dasharray=\"5,2\"></line>\n<line class=\"cm__line\" x1=\"85\" y1=\"160\" x2=\"285\" y2=\"160\" stroke=\"black\" stroke-width=\"1\" stroke-dasharray=\"5,2\"></line>");

			if (HasElectrodeR)
				builder.AddMarkupContent(4, "<line class=\"cm__line\" x1=\"150\" y1=\"85\" x2=\"230\" y2=\"85\" stroke=\"black\" stroke-width=\"1\" stroke-dasharray=\"5,2\"></line>");

			builder.AddMarkupContent(5, "<line class=\"cm__line\" x1=\"85\" y1=\"10\" x2=\"85\" y2=\"35\" stroke=\"black\" stroke-width=\"1\"></line>\n<line class=\"cm__line\" x1=\"85\" y1=\"135\" x2=\"85\" y2=\"160\" stroke=\"black\" stroke-width=\"1\"></line>");

			// A thick dashed black bar across the cell, between the two plates, marks the
			// reference electrode.
			if (HasElectrodeR)
				builder.AddMarkupContent(6, "<line x1=\"20\" y1=\"85\" x2=\"150\" y2=\"85\" stroke=\"black\" stroke-width=\"6\" stroke-dasharray=\"18.5,18.5\"></line>");

			builder.OpenElement(7, "g");
			// The V12 shaft is 146 long and spans both plates. Mirroring about y = 73, its middle,
			// turns it in place, so it points up when electrode 1 is on top and down otherwise.
			builder.AddAttribute(8, "transform", "translate(250,12) scale(1," + (Electrode1IsTop ? "1" : "-1") + ")");
			builder.AddAttribute(9, "transform-origin", "0 73");
			builder.OpenElement(10, "polygon");
			builder.AddAttribute(11, "class", v12Class);
			builder.AddAttribute(12, "points", "5,0 10,10 8.5,10 5,2 1.5,10 0,10");
			builder.CloseElement();
			builder.OpenElement(13, "line");
			builder.AddAttribute(14, "class", v12Class);
			builder.AddAttribute(15, "x1", "5");
			builder.AddAttribute(16, "y1", "2");
			builder.AddAttribute(17, "x2", "5");
			builder.AddAttribute(18, "y2", "146");
			builder.AddAttribute(19, "stroke-width", "1");
			builder.CloseElement();
			builder.CloseElement();

			if (HasElectrodeR)
			{
				// The lower arrow is mirrored so that both voltage arrows point outward from the
				// centre, each toward its own plate.
				AddElectrodeVoltage(builder, 20, "translate(200,158) scale(1,-1)", lowerVoltageClass, LowerColor, "70");
				AddElectrodeVoltage(builder, 21, "translate(200,12)", upperVoltageClass, UpperColor, "70");
			}

			AddText(builder, 22, "cm__text cm__element--electrode-upper", "70", "30", null, UpperName);
			AddText(builder, 23, "cm__text cm__element--electrode-lower", "70", "150", null, LowerName);

			if (HasElectrodeR)
				builder.AddMarkupContent(24, "<text class=\"cm__text cm__element--electrodeR\" x=\"166\" y=\"80\">R</text>");

			if (I12Visible)
			{
				// The pivot 0 35 is the middle of the 70-long arrow. Scale -1 applies when exactly
				// one of Electrode1IsTop and isNegative holds: Normal with positive current points
				// down, matching "i12↓", and a negative current there points up.
				AddCurrentArrow(builder, 25, "translate(80,50) scale(1," + (Electrode1IsTop != isNegative ? "-1" : "1") + ")", "0 35", "70", true);
				AddText(builder, 26, "cm__text", "95", "112", "fill:black", TotalCurrentName);
			}

			if (CurrentLowerVisible)
			{
				// Non-negative current keeps scale 1, so the lower arrow points up, matching the ↑
				// in LowerCurrentName; the pivot 0 15 is the middle of its length of 30.
				AddCurrentArrow(builder, 27, "translate(80,90) scale(1, " + (isNegative ? "-1" : "1") + ")", "0 15", "30");
				AddText(builder, 28, "cm__text cm__element--electrode-lower", "95", "112", "fill:" + LowerColor, LowerCurrentName);
			}

			if (CurrentUpperVisible)
			{
				// Mirrored for non-negative current, so the upper arrow points down, matching the
				// ↓ in UpperCurrentName.
				AddCurrentArrow(builder, 29, "translate(80,50) scale(1, " + (isNegative ? "1" : "-1") + ")", "0 15", "30");
				AddText(builder, 30, "cm__text cm__element--electrode-upper", "95", "69", "fill:" + UpperColor, UpperCurrentName);
			}

			AddText(builder, 31, "cm__text", "262", "93", "fill:black", V12Label);

			if (HasElectrodeR)
			{
				AddText(builder, 32, "cm__text", "212", "55.5", "fill: " + UpperColor, "V" + UpperName + "R");
				AddText(builder, 33, "cm__text", "212", "128.5", "fill: " + LowerColor, "V" + LowerName + "R");
			}

			builder.CloseRegion();
		}

		/// <summary>
		/// Draws a plate as a 10-high rectangle with the given width and fill, positioned only by
		/// its transform.
		/// </summary>
		private static void AddElectrode(RenderTreeBuilder builder, int sequence, string transform, string color, string width)
		{
			builder.OpenRegion(sequence);
			builder.OpenElement(0, "g");
			builder.AddAttribute(1, "transform", transform);
			builder.OpenElement(2, "rect");
			builder.AddAttribute(3, "style", "fill:" + color);
			builder.AddAttribute(4, "width", width);
			builder.AddAttribute(5, "height", "10");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseRegion();
		}

		private static void AddElectrodeVoltage(RenderTreeBuilder builder, int sequence, string transform, string cssClass, string color, string length)
		{
			// Both shapes keep a black fill or stroke as attributes and carry the electrode colour
			// as a CSS custom property for the stylesheet's active line class.
			var style = "--cm__line--active-color: " + color;

			builder.OpenRegion(sequence);
			builder.OpenElement(0, "g");
			builder.AddAttribute(1, "transform", transform);
			builder.OpenElement(2, "polygon");
			builder.AddAttribute(3, "class", cssClass);
			builder.AddAttribute(4, "style", style);
			builder.AddAttribute(5, "points", "5,0 10,10 8.5,10 5,2 1.5,10 0,10");
			builder.AddAttribute(6, "fill", "black");
			builder.CloseElement();
			builder.OpenElement(7, "line");
			builder.AddAttribute(8, "class", cssClass);
			builder.AddAttribute(9, "style", style);
			builder.AddAttribute(10, "x1", "5");
			builder.AddAttribute(11, "y1", "2");
			builder.AddAttribute(12, "x2", "5");
			builder.AddAttribute(13, "y2", length);
			builder.AddAttribute(14, "stroke", "black");
			builder.AddAttribute(15, "stroke-width", "1");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseRegion();
		}

		/// <summary>
		/// Draws a static shaft, an animated shaft of the same length whose duration comes from
		/// CurrentAnimationSpeed, and an arrowhead at y = 0 pointing up. Callers orient the arrow
		/// only through transform and transform-origin. blackStroke adds an explicit black stroke,
		/// which only the stacked i12 arrow uses.
		/// </summary>
		private void AddCurrentArrow(RenderTreeBuilder builder, int sequence, string transform, string transformOrigin, string length, bool blackStroke = false)
		{
			var stroke = blackStroke ? " stroke=\"black\"" : "";

			builder.OpenRegion(sequence);
			builder.OpenElement(0, "g");
			builder.AddAttribute(1, "transform", transform);
			builder.AddAttribute(2, "transform-origin", transformOrigin);
			builder.AddMarkupContent(3, "<line class=\"cm__line\" x1=\"5\" y1=\"0\" x2=\"5\" y2=\"" + length + "\"" + stroke + " stroke-width=\"2\"></line>");
			builder.OpenElement(4, "line");
			builder.AddAttribute(5, "class", "cm__electron__animation");
			builder.AddAttribute(6, "style", "--cm__electron__animation-duration: " + CurrentAnimationSpeed + "s");
			builder.AddAttribute(7, "x1", "5");
			builder.AddAttribute(8, "y1", "0");
			builder.AddAttribute(9, "x2", "5");
			builder.AddAttribute(10, "y2", length);
			builder.CloseElement();
			builder.AddMarkupContent(11, "<polygon class=\"cm__line\" points=\"5,0 10,10 0,10\"></polygon>");
			builder.CloseElement();
			builder.CloseRegion();
		}

		/// <summary>
		/// Each label gets its own region. Content is added with AddContent, so electrode and
		/// current names become text nodes rather than parsed markup.
		/// </summary>
		private static void AddText(RenderTreeBuilder builder, int sequence, string cssClass, string x, string y, string style, string content)
		{
			builder.OpenRegion(sequence);
			builder.OpenElement(0, "text");
			builder.AddAttribute(1, "class", cssClass);
			builder.AddAttribute(2, "x", x);
			builder.AddAttribute(3, "y", y);
			builder.AddAttribute(4, "style", style);
			builder.AddContent(5, content);
			builder.CloseElement();
			builder.CloseRegion();
		}
	}
}
