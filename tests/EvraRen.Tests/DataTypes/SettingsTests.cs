/*
 * Each settings group is given a non-default value, round-tripped through XmlSerializer, and
 * compared with the original, which should report nothing. Then the copies are registered with the
 * SettingsLocator, one parameter is changed in each, and a commit must report exactly the
 * sub-object that holds it. One test writes the computation settings to a temporary file with
 * ObjectSerializer and reads them back. The last test resets the id counters of two probe types,
 * creates one probe of each, and renames one of them.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using NUnit.Framework;

namespace EvraRen.Tests.DataTypes
{
    /// <summary>
    /// The three settings groups as the program keeps them: written to XML by the application
    /// settings and read back, and registered with the SettingsLocator, whose commit tells the
    /// listeners what changed.
    /// </summary>
    [TestFixture]
    public class SettingsTests
    {
        /// <summary>
        /// Writes to an in-memory string and reads a new instance back, so only what XmlSerializer
        /// writes (public read-write members) survives the trip.
        /// </summary>
        private static T XmlRoundTrip<T>(T settings)
        {
            var serializer = new XmlSerializer(typeof(T));
            var writer = new StringWriter();
            serializer.Serialize(writer, settings);
            return (T)serializer.Deserialize(new StringReader(writer.ToString()));
        }

        [Test]
        public void SettingsSurviveXmlAndACommittedChangeIsReported()
        {
            var system = new SystemSettings();
            system.DebuggingParameters.UseOpenGlDebugContext = true;
            var computation = new ComputationSettings();
            computation.PointFilteringParameters.FilteredTimeWindowSize = 7;
            var presentation = new PresentationSettings();
            presentation.PostProcessingParameters.VectorDensity = 3;

            var systemChanges = new List<SystemSettingPropertyName>();
            var computationChanges = new List<ComputationSettingPropertyName>();
            var presentationChanges = new List<PresentationSettingPropertyName>();
            var systemCopy = XmlRoundTrip(system);
            var computationCopy = XmlRoundTrip(computation);
            var presentationCopy = XmlRoundTrip(presentation);
            // Listeners are attached to the copies after they are read, so the lists record only
            // what the comparisons and commits below report.
            systemCopy.PropertyChanged += (sender, name) => systemChanges.Add(name);
            computationCopy.PropertyChanged += (sender, name) => computationChanges.Add(name);
            presentationCopy.PropertyChanged += (sender, name) => presentationChanges.Add(name);

            // Equal: comparing with the settings written finds nothing to report.
            systemCopy.CompareAndNotifyChanges(system);
            computationCopy.CompareAndNotifyChanges(computation);
            presentationCopy.CompareAndNotifyChanges(presentation);
            CollectionAssert.IsEmpty(systemChanges);
            CollectionAssert.IsEmpty(computationChanges);
            CollectionAssert.IsEmpty(presentationChanges);

            // The copies, with their listeners, become the registered instances, so the commits
            // below act on them.
            SettingsLocator.Instance.RegisterSettings(systemCopy);
            SettingsLocator.Instance.RegisterSettings(computationCopy);
            SettingsLocator.Instance.RegisterSettings(presentationCopy);
            // Each group changes one value inside one parameter object, and the expected report
            // names that object once; for example, VectorDensity 3 to 4 reports
            // PostProcessingParameters.
            systemCopy.DebuggingParameters.UseOpenGlDebugContext = false;
            // Negating the current value makes sure it changes, whatever the default is.
            computationCopy.CorrelationParameters.EvaluatePatternQuality = !computationCopy.CorrelationParameters.EvaluatePatternQuality;
            presentationCopy.PostProcessingParameters.VectorDensity = 4;
            SettingsLocator.Instance.CommitChangesInSettings<SystemSettings>();
            SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
            SettingsLocator.Instance.CommitChangesInSettings<PresentationSettings>();

            CollectionAssert.AreEqual(new[] { SystemSettingPropertyName.DebuggingParameters }, systemChanges);
            CollectionAssert.AreEqual(new[] { ComputationSettingPropertyName.CorrelationParameters }, computationChanges);
            CollectionAssert.AreEqual(new[] { PresentationSettingPropertyName.PostProcessingParameters }, presentationChanges);
        }

        [Test]
        public void TheGridUnitDistanceIsStoredWithTheProjectSettings()
        {
            var computation = new ComputationSettings();
            // A non-null value is set so the check shows that the nullable member is written and
            // read back rather than left at its default.
            computation.CalibrationParameters.GridNullableUnitDistanceMm = 2.5;

            var path = Path.GetTempFileName();
            ObjectSerializer<ComputationSettings>.Serialize(path, computation);
            var copy = ObjectSerializer<ComputationSettings>.DeserializeFromFile(path);
            File.Delete(path);

            Assert.AreEqual(2.5, copy.CalibrationParameters.GridNullableUnitDistanceMm);
        }

        [Test]
        public void RenamingACrackProbeLeavesTheCalibrationProbeOfTheSameIdAlone()
        {
            SettingsLocator.Instance.RegisterSettings(new ComputationSettings());
            SettingsLocator.Instance.RegisterSettings(new PresentationSettings());
            // Both counters are reset to the same start, so the two probes created next get ids
            // from the same starting count.
            UniqueIdService.Instance.ProjectIdProvider.ResetUniqueIdTypeCounter(ProjectUniqueIdType.CalibrationProbe);
            UniqueIdService.Instance.ProjectIdProvider.ResetUniqueIdTypeCounter(ProjectUniqueIdType.CrackProbe);
            var calibration = ReferencePrimitiveBase.Create(PrimitiveType.CalibrationProbe, new DoublePoint(1, 1));
            var crack = ReferencePrimitiveBase.Create(PrimitiveType.CrackProbe, new DoublePoint(0, 0), new DoublePoint(5, 0));
            var calibrationName = calibration.Name;

            // The calibration probe's name was captured first, so the assertion below detects any
            // change the rename makes to it.
            crack.Name = "Notch";

            Assert.AreEqual("Notch", crack.Name);
            Assert.AreEqual(calibrationName, calibration.Name);
        }
    }
}
