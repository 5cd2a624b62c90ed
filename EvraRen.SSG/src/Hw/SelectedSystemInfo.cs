using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace EvraRen.SSG.Hw
{
    /// <summary>
    /// Selected system information.
    /// </summary>
    [ImmutableObject(true)]
    public class SelectedSystemInfo
    {
        /// <summary>
        /// Selected camera layout.
        /// </summary>
        public CameraLayout CameraLayout { get; private set; }

        /// <summary>
        /// Selected testing standard.
        /// </summary>
        public TestingNorm Standard { get; private set; }

        /// <summary>
        /// Scene which is aligned according to the camera layout and the testing standard in such a way
        /// that each specimen is compliant with the standard.
        ///
        /// This may be the same scene as from the user (but may be shifted).
        /// </summary>
        public SpecimenScene AlignedScene { get; private set; }

        /// <summary>
        /// Suggested working distance in mm.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long",
            Justification = "Build in type not being used.")]
        public double WorkingDistanceMm { get; private set; }

        /// <summary>
        /// All references must be non-null and the working distance strictly positive. The object
        /// cannot change after construction.
        /// </summary>
        public SelectedSystemInfo(
            CameraLayout cameraLayout, TestingNorm norm, SpecimenScene scene, double workingDistanceMm)
        {
            if (cameraLayout == null)
                throw new ArgumentNullException("cameraLayout");
            if (norm == null)
                throw new ArgumentNullException("norm");
            if (scene == null)
                throw new ArgumentNullException("scene");
            // Zero or a negative distance cannot describe a real camera setup and is rejected.
            if (workingDistanceMm <= 0)
                throw new ArgumentOutOfRangeException("workingDistanceMm");

            CameraLayout = cameraLayout;
            Standard = norm;
            AlignedScene = scene;
            WorkingDistanceMm = workingDistanceMm;
        }
    }
}
