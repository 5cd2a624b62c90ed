/*
 * Runs a hardware selection wizard in which the user enters samples, where they sit in the testing
 * machine, a sample width and a testing norm, then picks a camera system and a working distance.
 * The designer's page order is specimen entry, location, field of view, width, standard, found
 * systems, working distance and overview; each page's Initialize and Commit handlers read the
 * controls of earlier pages. State flows through _configurator, which is built when the standard
 * page commits and dropped when the found-systems page rolls back. The found-systems page lists
 * and charts the compliance reports the configurator produces. The overview page and
 * TryGetSelectedSystemInfo read back the selected fully compliant report together with the working
 * distance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using AeroWizard;
using EvraRen.UI.Charts;
using EvraRen.UI.Charts.Common;
using EvraRen.UI.Controls;
using EvraRen.Utilities;
using Math = System.Math;

namespace EvraRen.SSG.Hw
{
	public partial class HwSelectionControl : UserControl
	{
		/// <summary>
		/// Row background colours for the found-systems list. UpdateListBoxWithSystems looks up
		/// every report's group here, so each ComplianceGroup value needs an entry.
		/// </summary>
		private static readonly IDictionary<SystemComplianceReport.ComplianceGroup, Color> ComplianceGroupToColor = new Dictionary<SystemComplianceReport.ComplianceGroup, Color>
		{
			{ SystemComplianceReport.ComplianceGroup.FullyCompliant, Color.LightGreen },
			{ SystemComplianceReport.ComplianceGroup.CompliantButSystemRestrictionsApply, Color.DarkRed },
			{ SystemComplianceReport.ComplianceGroup.CompliantButFieldOfViewTooNarrowOrWide, Color.OrangeRed },
			{ SystemComplianceReport.ComplianceGroup.ResolutionIsNotCompliant, Color.MediumVioletRed },
			{ SystemComplianceReport.ComplianceGroup.NotCompliant, Color.LightCoral }
		};

		// chart displays logarithmic axes -> log(0) undefined -> creates empty diagram -> offset to prevent this
		private const int HackyOffsetToPreventLog0InChart = 1;

		/// <summary>
		/// The three sample arrays are parallel: index i names the same row's length, extension and
		/// on/off box, and loops index all three with one counter.
		/// </summary>
		private readonly NumericUpDown[] _sampleExtensions;
		private readonly NumericUpDown[] _sampleLengths;
		private readonly CheckBox[] _sampleOnOff;
		/// <summary>
		/// The four camera arrays are parallel, one entry per overview row A to D, and
		/// OverviewPage_Initialize walks them with one index up to 4.
		/// </summary>
		private readonly TextBox[] _selectedCameraGrids;
		private readonly Label[] _selectedCameraLabels;
		private readonly TextBox[] _selectedCameraLenses;
		private readonly TextBox[] _selectedCameraNames;

		// dummy required to replace nonexistent -VisibleItems property
		private readonly MultiNumericUpDownExContent _nonTestingMachineDummy = new MultiNumericUpDownExContent
		{
			Minimum = 0,
			Maximum = 0,
			Value = 0
		};

		/// <summary>
		/// Slot 1 of the multi up-down control, which is shown for AlignedSpecimens and read by
		/// CreateSceneWithActiveSpecimens.
		/// </summary>
		private readonly MultiNumericUpDownExContent _pointToClampDistanceMm = new MultiNumericUpDownExContent
		{
			Minimum = 0,
			Maximum = 500,
			Value = 0
		};

		/// <summary>
		/// Slot 2 of the multi up-down control, used for CenteredSpecimens. Its Minimum is raised
		/// at specimen commit to the longest active initial length.
		/// </summary>
		private readonly MultiNumericUpDownExContent _sampleFreeLengthMm = new MultiNumericUpDownExContent
		{
			Minimum = 0,
			Maximum = 5000,
			Value = 0
		};

		/// <summary>
		/// Null until the standard page commits and again after a rollback from the found-systems
		/// page. Methods that need it throw InvalidOperationException when it is null.
		/// </summary>
		private SystemConfigurator _configurator;


		public HwSelectionControl()
		{
			InitializeComponent();
			// In the designer the constructor stops here, so the arrays stay null and no handlers
			// are attached.
			if (FormExtensions.IsInDesignMode()) return;

			_sampleLengths = new[] { _sampleLength1, _sampleLength2, _sampleLength3 };
			_sampleExtensions = new[] { _extension1, _extension2, _extension3 };
			_sampleOnOff = new[] { _sample1On, _sample2On, _sample3On };

			_selectedCameraLabels = new[] { _cameraLabelA, _cameraLabelB, _cameraLabelC, _cameraLabelD };
			_selectedCameraNames = new[] { _selectedCameraA, _selectedCameraB, _selectedCameraC, _selectedCameraD };
			_selectedCameraLenses = new[] { _focalLengthA, _focalLengthB, _focalLengthC, _focalLengthD };
			_selectedCameraGrids = new[] { _calibrationGridA, _calibrationGridB, _calibrationGridC, _calibrationGridD };

			// Loops index all three sample arrays with the same i, so their lengths must match.
			// The camera arrays are not checked here.
			if (_sampleLengths.Length != _sampleExtensions.Length ||
					_sampleLengths.Length != _sampleOnOff.Length)
				throw new ArgumentException("The number of UI items must be the same.");

			// Slot order 0, 1, 2 must match the SetCurrentIndex calls in
			// ChangeSampleAlignmentSelection: dummy, point-to-clamp distance, total free length.
			_samplesLocationPointOrTotalDistanceMm.Reinitialize(
				0,
				new[]
				{
					_nonTestingMachineDummy,
					_pointToClampDistanceMm,
					_sampleFreeLengthMm
				});


			// ---- callbacks

			_hwWizard.SelectedPageChanged += Wizard_SelectedPageChanged;
			// Wizard page hooks that hold the cross-page logic: entry validates samples, field of
			// view shows the scene size, standard builds the configurator, found systems lists
			// reports, and overview fills the summary.
			_specimenEntryPage.Initialize += SpecimenEntryPage_Initialize;
			_specimenEntryPage.Commit += SpecimenEntryPage_Commit;
			_fieldOfViewPage.Initialize += FieldOfViewPage_Initialize;
			_standardSelectionPage.Commit += StandardSelectionPage_Commit;
			_foundSystemsPage.Initialize += FoundSystemsPage_Initialize;
			_foundSystemsPage.Commit += FoundSystemsPage_Commit;
			_foundSystemsPage.Rollback += FoundSystemsPage_Rollback;
			
			_foundSystemsList.SelectedIndexChanged += FoundSystemsList_SelectedIndexChanged;
			_foundSystemsList.ColumnClick += FoundSystemsList_ColumnClick;
			_overviewPage.Initialize += OverviewPage_Initialize;


			// Each sample checkbox re-runs EnableUiControls, so a row's inputs follow its box.
			_sampleOnOff.ForEach(on =>
			{
				on.CheckedChanged += (s, e) => EnableUiControls();
			});

			_advancedViewToggle.CheckedChanged += AdvancedViewToggle_CheckedChanged;
			_experimentalViewToggle.CheckStateChanged += ExperimentalViewToggle_CheckStateChanged;

			_log10Axes.CheckedChanged += (s, e) => ChangeChartAxisScale(_log10Axes.Checked);
			_samplesLocationType.SelectedIndexChanged += (s, e) => ChangeSampleAlignmentSelection();

			// Runs after the handlers are attached, so the sample-location selection made there
			// can reach ChangeSampleAlignmentSelection.
			InitializeUiControls();
		}


		#region Helper Methods

		private void InitializeUiControls()
		{
			_testingStandard.DataSource = TestingNorm.Norms;
			// The third norm is the default, so Norms must hold at least three entries.
			_testingStandard.SelectedItem = TestingNorm.Norms[2];

			// The list holds enum values, so SelectedValue is cast back to SpecimenSceneType
			// later.
			_samplesLocationType.DataSource = Enum.GetValues(typeof(SpecimenSceneType));
			_samplesLocationType.SelectedItem = SpecimenSceneType.ElongationOnly;

			_resolutionChart.EnableInteractivity(true);
			_resolutionChart.SetAxisTitles("Position within FoV [mm]", "Resolution [µm]");
			_resolutionChart.SetMarkersVisibility(true);
			_resolutionChart.TurnOnAntialiasingIfPossible();
		}

		/// <summary>
		/// Both axes switch together between logarithmic and linear, then the chart is redrawn.
		/// </summary>
		private void ChangeChartAxisScale(bool log10NotLinear)
		{
			var type = log10NotLinear ? AxisType.Logarithmic : AxisType.Linear;
			_resolutionChart.SetAxisXType(type);
			_resolutionChart.SetAxisYType(type);
			_resolutionChart.InvalidateChart();
		}

		private void SpecimenEntryPage_Initialize(object sender, WizardPageInitEventArgs e)
		{
			EnableUiControls();
		}

		/// <summary>
		/// Blocks moving on when no sample row is checked, because later pages build the scene from
		/// the checked rows.
		/// </summary>
		private void SpecimenEntryPage_Commit(object sender, WizardPageConfirmEventArgs e)
		{
			var samples = CreateListOfSpecimens();
			if (samples.Count > 0)
			{
				// Ensures the total free length is not below the longest initial length. For
				// example, L0 values of 30 and 49.5 give a minimum of 50, because midpoints round
				// away from zero.
				_sampleFreeLengthMm.Minimum = (decimal)Math.Round(
					samples.Max(specimen => specimen.L0Mm),
					0, MidpointRounding.AwayFromZero
				);
			}
			else
			{
				ShowInfo("Please specify one or more sample parameters.");
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Specimen commit guarantees at least one checked sample, so a null scene here means that
		/// rule was broken.
		/// </summary>
		private void FieldOfViewPage_Initialize(object sender, WizardPageInitEventArgs e)
		{
			var scene = CreateSceneWithActiveSpecimens();
			if (scene == null) throw new InvalidOperationException("CreateSceneWithActiveSpecimens must return valid object at this point.");

			// Math.Round on a double rounds midpoints to even, so 12.5 mm shows as "12 mm".
			_totalFieldOfViewMm.Text = $"{Math.Round(scene.TotalFieldOfViewMm)} mm";
		}

		/// <summary>
		/// The configurator captures the scene as it is now. Changes made on earlier pages take
		/// effect only after passing this commit again.
		/// </summary>
		private void StandardSelectionPage_Commit(object sender, WizardPageConfirmEventArgs e)
		{
			var scene = CreateSceneWithActiveSpecimens();
			if (scene == null) throw new InvalidOperationException("CreateSceneWithActiveSpecimens must return valid object at this point.");

			var testingStandard = (TestingNorm)_testingStandard.SelectedItem;
			_configurator = new SystemConfigurator(testingStandard, scene);
		}

		/// <summary>
		/// Shows only the samples' limit curves at first; a camera's curves are added when a list
		/// row is selected.
		/// </summary>
		private void FoundSystemsPage_Initialize(object sender, WizardPageInitEventArgs e)
		{
			if (_configurator == null) throw new InvalidOperationException("_configurator must be initialized at this point.");

			SuspendLayout();
			_resolutionChart.Clear();
			PopulateChartWithSamples();
			_resolutionChart.InvalidateChart();
		
			bool compliantSystemFound = UpdateUiForFoundConfigurations();

			ResumeLayout();

			// The message box appears after layout resumes, so the list is already filled behind
			// it.
			if (!compliantSystemFound)
			{
				ShowInfo("There is no compliant configuration which fulfills your requirements.");
			}
		}

		/// <summary>
		/// Going forward needs exactly one row, and that row's report must be fully compliant. Its
		/// layout then decides which working-distance input the next page offers.
		/// </summary>
		private void FoundSystemsPage_Commit(object sender, WizardPageConfirmEventArgs e)
		{
			if (_foundSystemsList.SelectedItems.Count != 1)
			{
				ShowInfo("Please select your preferred system.");
				e.Cancel = true;
				return;
			}

			var report = TryGetSelectedFullyCompliantSystemReport();
			if (report == null)
			{
				ShowInfo("The selected system is not fully compliant with the requirements.");
				e.Cancel = true;
				return;
			}

			SetWorkingDistances(report.Layout);
		}

		/// <summary>
		/// Going back drops the results, so the page title loses its norm prefix and the standard
		/// page must commit again.
		/// </summary>
		private void FoundSystemsPage_Rollback(object sender, WizardPageConfirmEventArgs e)
		{
			_configurator = null;
		}

		/// <summary>
		/// Exactly one of the two working-distance inputs is left enabled, and
		/// TryGetWorkingDistanceMm relies on those Enabled flags.
		/// </summary>
		private void SetWorkingDistances(CameraLayout layout)
		{
			if (layout == null) throw new ArgumentNullException(nameof(layout));

			// Every camera's fixed distances are flattened into one list without removing
			// duplicates, so two cameras both fixed at 300 mm give two entries.
			var allWds = layout.Cameras.SelectMany(cam => cam.Applicability.WorkingDistancesMm).ToList();

			if (allWds.Any())	// each camera's lens view is fixed on the specified distance
			{
				_fixedWorkingDistancesMm.Enabled = true;
				_fixedWorkingDistancesMm.DataSource = allWds;
				_fixedWorkingDistancesMm.Show();

				_workingDistanceMm.Enabled = false;
				_workingDistanceMm.Hide();
			}
			else	// free WD - user enters WD on Lens Selection page
			{
				_fixedWorkingDistancesMm.Enabled = false;
				_fixedWorkingDistancesMm.Hide();

				_workingDistanceMm.Enabled = true;
				_workingDistanceMm.Show();
			}
		}

		/// <summary>
		/// No value is returned while the working-distance page is still the selected page.
		/// </summary>
		private double? TryGetWorkingDistanceMm()
		{
			if (_hwWizard.SelectedPage == _workingDistancePage) return null;

			if (_fixedWorkingDistancesMm.Enabled && !_workingDistanceMm.Enabled)
			{
				// The combo's items are the boxed doubles set by SetWorkingDistances, so this
				// unboxes directly.
				return (double)_fixedWorkingDistancesMm.SelectedItem;
			}
			if (_workingDistanceMm.Enabled && !_fixedWorkingDistancesMm.Enabled)
			{
				return (double)(double)_workingDistanceMm.Value;
			}

			return null;
		}

		/// <summary>
		/// Asks the configurator for reports and rebuilds the list from them, hiding the chart and
		/// the log toggle unless advanced mode is on. Returns whether any listed report is fully
		/// compliant.
		/// </summary>
		private bool UpdateUiForFoundConfigurations()
		{
			if (_configurator == null) throw new InvalidOperationException("_configurator must be specified at this point.");

			SuspendLayout();
			bool advancedMode = _advancedViewToggle.Checked;
			bool experimental = _experimentalViewToggle.Checked;

			IEnumerable<SystemComplianceReport> systems = _configurator.CreateConfigurations(experimental);
			_resolutionChart.Visible = advancedMode;
			_log10Axes.Visible = advancedMode;	// currently for debugging purposes

			// Outside advanced mode, only fully compliant reports stay, and for each layout kind
			// the cheapest one and the one with the highest common FPS are kept. Distinct
			// collapses the two when they are the same report, so a kind with three compliant
			// reports yields one or two rows.
			if (!advancedMode)
			{
				var groupedByLayout = systems.
					Where(report => report.GetComplianceGroup() == SystemComplianceReport.ComplianceGroup.FullyCompliant).
					GroupBy(report => report.Layout.Kind).
					ToList();

				IEnumerable<SystemComplianceReport> leastExpensive =
					from grp in groupedByLayout
					select grp.MinBy(report => report.Layout.GetPriceFactor());
				IEnumerable<SystemComplianceReport> mostPerformant =
					from grp in groupedByLayout
					select grp.MaxBy(report => report.Layout.GetMaximalCommonFps());

				systems = leastExpensive.Concat(mostPerformant).Distinct();	// for each layout type, select most performant and least expensive config
			}

			UpdateListBoxWithSystems(systems);
			SortFoundsystemsListBox(0);
			ResumeLayout();

			bool compliantSystemFound = systems.FirstOrDefault(report => report.GetComplianceGroup() == SystemComplianceReport.ComplianceGroup.FullyCompliant) != null;
			return compliantSystemFound;
		}


		/// <summary>
		/// Either toggle rebuilds the list, which clears the current selection.
		/// </summary>
		private void ExperimentalViewToggle_CheckStateChanged(object sender, EventArgs e)
		{
			UpdateUiForFoundConfigurations();
		}

		private void AdvancedViewToggle_CheckedChanged(object sender, EventArgs e)
		{
			UpdateUiForFoundConfigurations();
		}


		/// <summary>
		/// SelectedIndexChanged also fires when the selection empties; in that case the chart is
		/// left as it is. Otherwise the chart is redrawn from scratch with the samples and then the
		/// chosen cameras.
		/// </summary>
		private void FoundSystemsList_SelectedIndexChanged(object sender, EventArgs e)
		{
			var report = TryGetSelectedSystemReport();
			if (report == null) return;

			SuspendLayout();
			_resolutionChart.Clear();
			PopulateChartWithSamples();
			PopulateChartWithCameras(report);
			_resolutionChart.InvalidateChart();
			ResumeLayout();
		}

		private SystemComplianceReport TryGetSelectedSystemReport()
		{
			if (_foundSystemsList.SelectedItems.Count != 1) return null;

			// The Tag holds the report stored by UpdateListBoxWithSystems.
			return (SystemComplianceReport)_foundSystemsList.SelectedItems[0].Tag;
		}

		private SystemComplianceReport TryGetSelectedFullyCompliantSystemReport()
		{
			var report = TryGetSelectedSystemReport();
			if (report == null) return null;
			if (report.GetComplianceGroup() != SystemComplianceReport.ComplianceGroup.FullyCompliant) return null;

			return report;
		}

		private void SortFoundsystemsListBox(int columnId)
		{
			// By the column order set in UpdateListBoxWithSystems, 3 is Relative Cost and 2 is
			// Maximal FPS. Assigning ListViewItemSorter makes the ListView sort at once.
			var comparer = columnId == 0
				? new FoundSystemsListSorter(0, 3, 2)	// special group sort if user asks for sorting by "Layout" column (default column IDs are 0, 3 and 2)
				: new FoundSystemsListSorter(columnId, -1, -1);

			_foundSystemsList.ListViewItemSorter = comparer;
		}

		private void FoundSystemsList_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			SortFoundsystemsListBox(e.Column);
		}

		private void UpdateListBoxWithSystems(IEnumerable<SystemComplianceReport> reports)
		{
			// Clear removes the items and columns, which are then added again below.
			_foundSystemsList.Clear();
			// Groups are added in enum name order, so Groups[(int)group] lines up only while the
			// enum values run 0, 1, 2 and so on in declaration order.
			_foundSystemsList.Groups.AddRange(Enum.GetNames(typeof(SystemComplianceReport.ComplianceGroup)).Select(name => new ListViewGroup(name)).ToArray());

			_foundSystemsList.Columns.Add("Layout", -1, HorizontalAlignment.Left);
			_foundSystemsList.Columns.Add("Camera(s)", -1, HorizontalAlignment.Left);
			_foundSystemsList.Columns.Add("Maximal FPS", -1, HorizontalAlignment.Right);
			_foundSystemsList.Columns.Add("Relative Cost", -1, HorizontalAlignment.Right);

			foreach (var report in reports)
			{
				// The first column has no text; the layout is shown by StateImageIndex, which uses
				// Kind as an index into the four icons of _layoutImageList.
				var item = new ListViewItem();
				item.SubItems.Add(string.Join("+", report.Layout.Cameras.Select(camera => camera.Name)));
				item.SubItems.Add(report.Layout.GetMaximalCommonFps().ToString("N1") + " Hz");
				// Math.Round rounds midpoints to even, so a price factor of 2.5 shows as 2.
				item.SubItems.Add(Math.Round(report.Layout.GetPriceFactor()).ToString(CultureInfo.InvariantCulture));
				item.Group = _foundSystemsList.Groups[(int)report.GetComplianceGroup()];
				item.BackColor = ComplianceGroupToColor[report.GetComplianceGroup()];
				item.StateImageIndex = (int)report.Layout.Kind;
				item.Tag = report;
				_foundSystemsList.Items.Add(item);
			}

			_foundSystemsList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
			_foundSystemsList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
		}


		/// <summary>
		/// Draws four points per sample: the normal-resolution level from the start of its
		/// positioned length to the start of the extension, then to the breakage point, then the
		/// extension resolution at the end of its maximal length. Curve names come from char
		/// arithmetic, so i = 0 gives "Sample 1".
		/// </summary>
		private void PopulateChartWithSamples()
		{
			if (_configurator == null) throw new InvalidOperationException("_configurator must be initialized at this point.");

			for (int i = 0; i < _configurator.AlignedScene.Specimens.Count; i++)
			{
				PositionedTestSpecimen specimen = _configurator.AlignedScene.Specimens[i];

				string curveName = "Sample " + (char)('1' + i);
				double normalRes = _configurator.Standard.GetLimitResolutionMicroMeters(specimen.L0Mm, 0);
				double extensionRes = _configurator.Standard.GetLimitResolutionMicroMeters(specimen.L0Mm, specimen.PositionedExtensionMm.RangeSize);
				double breakagePointMm = _configurator.Standard.GetExtensionLinearBreakagePointMm(specimen.L0Mm);

				// Each x value is shifted by HackyOffsetToPreventLog0InChart, so a position of 0
				// mm is plotted at 1.
				_resolutionChart.AddPoint(curveName, specimen.PositionedMaxLengthMm.Min + HackyOffsetToPreventLog0InChart, normalRes);
				_resolutionChart.AddPoint(curveName, specimen.PositionedExtensionMm.Min + HackyOffsetToPreventLog0InChart, normalRes);
				_resolutionChart.AddPoint(curveName, specimen.PositionedExtensionMm.Min + breakagePointMm + HackyOffsetToPreventLog0InChart, normalRes);
				_resolutionChart.AddPoint(curveName, specimen.PositionedMaxLengthMm.Max + HackyOffsetToPreventLog0InChart, extensionRes);
			}
		}

		/// <summary>
		/// Draws each camera as a flat segment across its field of view at its adjusted resolution.
		/// Cameras and FoVs are read as parallel lists by index.
		/// </summary>
		private void PopulateChartWithCameras(SystemComplianceReport report)
		{
			if (report == null) throw new ArgumentNullException(nameof(report));

			for (int i = 0; i < report.Layout.Cameras.Count; i++)
			{
				CameraSystem camera = report.Layout.Cameras[i];
				RangeD fov = report.Layout.FoVs[i];
				string curveName = "Camera " + (char)('A' + i);

				double res = camera.GetAdjustedResolutionMicroMeters(fov.RangeSize, report.Layout.Cameras.Count);
				_resolutionChart.AddPoint(curveName, fov.Min + HackyOffsetToPreventLog0InChart, res);
				_resolutionChart.AddPoint(curveName, fov.Max + HackyOffsetToPreventLog0InChart, res);
			}
		}


		/// <summary>
		/// Only checked rows become specimens, and all of them share the single maximal width.
		/// </summary>
		private IReadOnlyList<TestSpecimen> CreateListOfSpecimens()
		{
			var targetSamples = new List<TestSpecimen>();
			for (int i = 0; i < _sampleOnOff.Length; i++)
			{
				if (_sampleOnOff[i].Checked)
				{
					var specimen = new TestSpecimen(
						(double)_sampleLengths[i].Value,
						(double)_sampleExtensions[i].Value,
						(double)_maxWidth.Value
					);

					targetSamples.Add(specimen);
				}
			}
			return targetSamples;
		}

		/// <summary>
		/// Returns null when no row is checked. ElongationOnly reuses the aligned layout with a
		/// clamp distance of 0.
		/// </summary>
		private SpecimenScene CreateSceneWithActiveSpecimens()
		{
			var targetSamples = CreateListOfSpecimens();

			if (targetSamples.Count == 0) return null;

			switch ((SpecimenSceneType)_samplesLocationType.SelectedValue)
			{
				case SpecimenSceneType.ElongationOnly:
					return SpecimenScene.CreateAlignedSpecimens(targetSamples, 0);

				case SpecimenSceneType.AlignedSpecimens:
					return SpecimenScene.CreateAlignedSpecimens(targetSamples, (double)_pointToClampDistanceMm.Value);

				case SpecimenSceneType.CenteredSpecimens:
					return SpecimenScene.CreateCenteredSpecimens(targetSamples, (double)_sampleFreeLengthMm.Value);

				default:
					throw new ArgumentException("No such sample alignment.");
			}
		}


		private void EnableUiControls()
		{
			for (int i = 0; i < _sampleOnOff.Length; i++)
			{
				var selected = _sampleOnOff[i].Checked;
				_sampleLengths[i].Enabled = selected;
				_sampleExtensions[i].Enabled = selected;
			}

			// Width applies to every sample, so its input stays enabled while any row is checked.
			_maxWidth.Enabled = _sampleOnOff.Any(on => on.Checked);
		}

		/// <summary>
		/// Switches the multi up-down control to the slot for the chosen scene type and fills in
		/// that type's description, picture and label. ElongationOnly hides all four of these
		/// controls.
		/// </summary>
		private void ChangeSampleAlignmentSelection()
		{
			bool visible;
			switch ((SpecimenSceneType)_samplesLocationType.SelectedValue)
			{
				case SpecimenSceneType.ElongationOnly:
					visible = false;
					_samplesLocationDescription.Text = "";
					_samplesLocationPicture.Image = null;
					_samplesLocationDistanceLabel.Text = "";
					_samplesLocationPointOrTotalDistanceMm.SetCurrentIndex(0);
					_samplesLocationPointOrTotalDistanceMm.Enabled = false;
					break;

				case SpecimenSceneType.AlignedSpecimens:
					visible = true;
					_samplesLocationDescription.Text = Properties.Resources.Description_AlignedSamples;
					_samplesLocationPicture.Image = Properties.Resources.TestRigClamps_AlignedSamples;
					_samplesLocationDistanceLabel.Text = Properties.Resources.DistanceMm_InitialPointClampDistance;
					_samplesLocationPointOrTotalDistanceMm.SetCurrentIndex(1);
					_samplesLocationPointOrTotalDistanceMm.Enabled = true;
					break;

				case SpecimenSceneType.CenteredSpecimens:
					visible = true;
					_samplesLocationDescription.Text = Properties.Resources.Description_CenteredSamples;
					_samplesLocationPicture.Image = Properties.Resources.TestRigClamps_CenteredSamples;
					_samplesLocationDistanceLabel.Text = Properties.Resources.DistanceMm_TotalSampleFreeLength;
					_samplesLocationPointOrTotalDistanceMm.SetCurrentIndex(2);
					_samplesLocationPointOrTotalDistanceMm.Enabled = true;
					break;

				default:
					throw new ArgumentException("No such sample alignment.");
			}

			_samplesLocationDescription.Visible = visible;
			_samplesLocationPicture.Visible = visible;
			_samplesLocationDistanceLabel.Visible = visible;
			_samplesLocationPointOrTotalDistanceMm.Visible = visible;
		}


		/// <summary>
		/// Attempts to retrieve selected system information if and only if there is a single system
		/// which is fully compliant
		/// </summary>
		/// <returns>Selected system information or null if not possible</returns>
		public SelectedSystemInfo TryGetSelectedSystemInfo()
		{
			// Yields a result only when results exist, one fully compliant row is selected and the
			// wizard is no longer on the working-distance page.
			var selectedReport = TryGetSelectedFullyCompliantSystemReport();
			double? wd = TryGetWorkingDistanceMm();

			if (_configurator != null && selectedReport != null && wd != null)
			{
				return new SelectedSystemInfo(
					selectedReport.Layout,
					_configurator.Standard,
					_configurator.AlignedScene,
					wd.Value
				);
			}

			return null;
		}

		private void OverviewPage_Initialize(object sender, WizardPageInitEventArgs e)
		{
			var report = TryGetSelectedFullyCompliantSystemReport();
			// The found-systems commit enforces this selection before the wizard reaches the
			// overview page.
			if (report == null) throw new InvalidOperationException("Exactly one fully compliant system must be selected.");

			// Layout Kind is the index into _layoutImageList, the same index used for the list's
			// state icons.
			_layoutPicture.Image = _layoutImageList.Images[(int)report.Layout.Kind];

			double? wd = TryGetWorkingDistanceMm();
			if (wd == null) throw new InvalidOperationException("Only one of the two working distance fields can be active at any time.");

			int cameraIndex = 0;
			// Fills one row per camera with the lens suggested for that camera at the chosen
			// distance and its calibration grid.
			for (; cameraIndex < report.Layout.Cameras.Count; cameraIndex++)
			{
				CameraLens lens = report.Layout.SuggestBestLensForCamera(cameraIndex, wd.Value);
				CalibrationGrid grid = report.Layout.TrySuggestBestGridForCamera(cameraIndex);

				_selectedCameraNames[cameraIndex].Text = report.Layout.Cameras[cameraIndex].Name;
				_selectedCameraLenses[cameraIndex].Text = $"{lens.FocalLengthMm} mm";
				// A null grid suggestion is shown as "Upon Request".
				_selectedCameraGrids[cameraIndex].Text = grid != null ? grid.SizeMm.ToString() : "Upon Request";

				// The tooltip text comes from the whole layout, so every camera label gets the
				// same text.
				var toolTipText = report.Layout.ToStringWithAdditionalInfo(wd.Value);
				_toolTip.SetToolTip(_selectedCameraLabels[cameraIndex], toolTipText);

				SetOverviewCameraRowVisibility(cameraIndex, visible: true);
			}

			// Rows past the camera count are hidden; the four-row arrays allow at most four
			// cameras.
			for (; cameraIndex < 4; cameraIndex++)
			{
				SetOverviewCameraRowVisibility(cameraIndex, visible: false);
			}
		}

		private void SetOverviewCameraRowVisibility(int cameraIndex, bool visible)
		{
			_selectedCameraLabels[cameraIndex].Visible = visible;
			_selectedCameraNames[cameraIndex].Visible = visible;
			_selectedCameraLenses[cameraIndex].Visible = visible;
			_selectedCameraGrids[cameraIndex].Visible = visible;
		}


		/// <summary>
		/// The title becomes "[" + standard + "] " + page text once the configurator exists, and
		/// just the page text before that.
		/// </summary>
		private void Wizard_SelectedPageChanged(object sender, EventArgs e)
		{
			var sb = new System.Text.StringBuilder();
			if (_configurator != null)
			{
				sb.Append("[");
				sb.Append(_configurator.Standard);
				sb.Append("] ");
			}
			sb.Append(_hwWizard.SelectedPage.Text);

			_pageTitleLabel.Text = sb.ToString();
		}


		private void ShowInfo(string message)
		{
			MessageBox.Show(this, message, "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		#endregion


		/// <summary>
		/// A callback invoked when the wizard is finished
		/// </summary>
		public event EventHandler Finished
		{
			// Handlers attach directly to the inner wizard, so the control raises no event of its
			// own.
			add { _hwWizard.Finished += value; }
			remove { _hwWizard.Finished -= value; }
		}


		public event EventHandler SelectedPageChanged
		{
			add { _hwWizard.SelectedPageChanged += value; }
			remove { _hwWizard.SelectedPageChanged -= value; }
		}
	}
}
