using System.IO;
using EvraRen.Tests.Domain;
using NUnit.Framework;

namespace EvraRen.Tests.UI
{
	/// <summary>
	/// The scene windows the main window opens with a project made from made images (the user of
	/// SceneJobsHost.cs, behind the licence check): mono, stereo and stitched, one after another.
	/// </summary>
	[TestFixture]
	public class SceneWindowTests
	{
		[Test]
		public void EachSceneWindowShowsItsCamerasFramesAndTheMonoCanvasDrawsAProbeAndAnAreaAndTakesItsTools()
		{
			using (var program = new ProgramRun())
			{
				string left = Path.Combine(program.Home, "left"), right = Path.Combine(program.Home, "right");
				DomainJobEnvironment.MakeImages(left, 3, 320, 240, (n, x, y) => DomainJobEnvironment.Speckle(x - n, y));
				// The right camera sees the same speckle shifted 150 px against the left one.
				DomainJobEnvironment.MakeImages(right, 3, 320, 240, (n, x, y) => DomainJobEnvironment.Speckle(x - n + 150, y));

				string output = program.Run("scenes", program.Home, left, left, right);

				StringAssert.Contains("SCENE Mono MonoSceneForm", output);
				StringAssert.Contains("CANVAS [Master camera] frame shown", output);
				StringAssert.Contains("PROBE DRAWN", output);
				StringAssert.Contains("AREA DRAWN", output);
				// The tool states add up: each line still carries the flips and rotations of the
				// tools before it.
				StringAssert.Contains("TOOL _flipHorizontally: flipped=True rotated left=False caliper=False", output);
				StringAssert.Contains("TOOL _rotateLeft: flipped=True rotated left=True caliper=False", output);
				StringAssert.Contains("TOOL _caliperTool: flipped=True rotated left=True caliper=True", output);
				// The new line ends the match after "zoom=1", so a zoom of 10 or 1.5 would not
				// pass.
				StringAssert.Contains("TOOL _zoomOneToOne: flipped=True rotated left=True caliper=True zoom=1" + System.Environment.NewLine, output);
				StringAssert.Contains("SCENE Stereo StereoSceneForm", output);
				StringAssert.Contains("ALSO Stereo3dGraphForm", output);
				StringAssert.Contains("CANVAS [Master camera (left)] frame shown", output);
				StringAssert.Contains("CANVAS [Master camera (right)] frame shown", output);
				StringAssert.Contains("SCENE StitchedMono StitchedMonoSceneForm", output);
				StringAssert.Contains("ALSO MergedStitchingSceneForm", output);
				StringAssert.Contains("CANVAS [Camera 1] frame shown", output);
				// Every scene window closed and no scripted user step left unplayed.
				StringAssert.Contains("windows=0 steps left=0", output);
			}
		}
	}
}
