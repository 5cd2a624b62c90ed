using System.IO;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.LicenseManager;
using EvraRen.Utilities.DomainTools;
using NUnit.Framework;

namespace EvraRen.Tests.DataTypes
{
    /// <summary>
    /// The full-field results of a grid area (its points and its tables of values and vectors), as
    /// a project writes them to its binary data file and reads them back. Like the program, the
    /// fixture makes the RegistrationManager (no licence).
    /// </summary>
    [TestFixture]
    public class ResultTableTests
    {
        [OneTimeSetUp]
        public void CreateRegistrationManager()
        {
            RegistrationManager.CreateInstance(new System.Version(1, 0));
        }

        [OneTimeTearDown]
        public void DisposeRegistrationManager()
        {
            RegistrationManager.DisposeInstance();
        }

        /// <summary>A square grid area drawn as the user draws it: a polygon, then its corners placed.</summary>
        private static ReferenceTrackedData SquareGridArea()
        {
            SettingsLocator.Instance.RegisterSettings(new ComputationSettings());
            SettingsLocator.Instance.RegisterSettings(new PresentationSettings());
            var reference = new ReferenceTrackedData();
            reference.Initialize(null, null, null, null);
            var areas = reference.PolygonalAreaModifier;
            areas.AddPolygonComponent(PrimitiveType.GridArea, new DoublePoint(0, 0));
            areas.AddVertex(PrimitiveType.GridArea, 0, new DoublePoint(0, 0));
            areas.AddVertex(PrimitiveType.GridArea, 0, new DoublePoint(0, 0));
            areas.MoveVertices(PrimitiveType.GridArea, 0, new[] { new DoublePoint(0, 0), new DoublePoint(100, 0), new DoublePoint(100, 100), new DoublePoint(0, 100) });
            return reference;
        }

        [Test]
        public void AreaResultsSaveToTheirBinaryFormatAndLoadBack()
        {
            var reference = SquareGridArea();
            var computed = new RealTrackedData(reference, DeformedPrimitiveCategory.CopiedImagePrimitive);
            var area = computed.GetGridArea();
            var count = area.GridPoints.Length;
            Assert.Greater(count, 4);
            area.Values.Add(GraphDataValueType.StrainE1, Enumerable.Range(0, count).Select(i => i % 3 == 0 ? (double?)null : i * 0.5).ToArray());
            area.Vectors.Add(GraphDataValueType.DisplacementInX, area.GridPoints.Select(p => new DoublePoint(p.X * 0.01, 0)).ToArray());

            var stream = new MemoryStream();
            computed.SaveAreaData(PrimitiveType.GridArea, new BinaryWriter(stream));
            stream.Position = 0;
            var loaded = new RealTrackedData(reference, DeformedPrimitiveCategory.Normal);
            loaded.LoadAreaData(PrimitiveType.GridArea, new BinaryReader(stream), false);

            var loadedArea = loaded.GetGridArea();
            Assert.AreEqual(area.GridPoints, loadedArea.GridPoints);
            Assert.AreEqual(new[] { GraphDataValueType.StrainE1 }, loadedArea.Values.GetValueTypes());
            Assert.AreEqual(area.Values.Get(GraphDataValueType.StrainE1), loadedArea.Values.Get(GraphDataValueType.StrainE1));
            Assert.AreEqual(area.Vectors.Get(GraphDataValueType.DisplacementInX), loadedArea.Vectors.Get(GraphDataValueType.DisplacementInX));
            Assert.AreEqual(stream.Length, stream.Position);
        }

        /// <summary>
        /// The graph data of a frame: the area's selected value types with their selected
        /// statistics, found by primitive, by series name (an alias once the user gives one) and
        /// by index among the enabled series; measured quantities the reference frame lacks stay
        /// hidden.
        /// </summary>
        [Test]
        public void AFramesGraphDataGivesTheAreaSeries()
        {
            var reference = SquareGridArea();
            reference.DataTypeModifier.ToggleGraphDataSelectorType(PrimitiveType.GridArea, GraphDataSelectorType.Maximum);
            var referenceFrame = new RealTrackedData(reference, DeformedPrimitiveCategory.CopiedImagePrimitive);
            var frame = new RealTrackedData(reference, DeformedPrimitiveCategory.CopiedImagePrimitive);
            var area = frame.GetGridArea();
            area.Values.Add(GraphDataValueType.StrainE1, area.GridPoints.Select((p, i) => (double?)i).ToArray());
            area.Averages.Add(GraphDataValueType.StrainE1, 1.5);

            var graphData = new GraphFrameData(reference, referenceFrame, frame);
            graphData.Merge(EvraRen.Domain.DataTypes.MeasuredData.GetEmptyGraphData());

            var name = reference.GetGridArea().Name;
            var strains = graphData.GetPrimitiveGraphDataUnits(name, GraphDataValueType.StrainE1);
            Assert.AreEqual(new[] { 1.5, area.GridPoints.Length - 1.0 }, strains.Select(unit => unit.DataValue).ToArray());
            var maximum = strains[1];
            Assert.AreEqual(name + " Maximum True Strain 1 [%]", maximum.SeriesName);
            // The area's other default type, StrainE2, has no values yet; the measured quantities are hidden.
            Assert.AreEqual(4, graphData.GetAllEnabledGraphDataUnits().Length);
            Assert.AreSame(maximum, graphData.GetEnabledGraphDataUnit(maximum.SeriesIdentifier));
            Assert.AreEqual(1, graphData.GetGraphDataIndex(true, maximum.SeriesName));

            SettingsLocator.Instance.GetSettings<PresentationSettings>().AliasStorage.GraphDataAliases[maximum.SeriesIdentifier] = "Peak strain";
            Assert.AreEqual("Peak strain", maximum.SeriesName);
            Assert.AreSame(maximum, graphData.Clone().GetEnabledGraphDataUnit("Peak strain"));
            Assert.IsNull(graphData.GetEnabledGraphDataUnit(name + " Maximum True Strain 1 [%]"));
            Assert.AreEqual(new[] { maximum, null }, graphData.GetGraphDataUnitsByIndices(new[] { 1, 4 }));
        }
    }
}
