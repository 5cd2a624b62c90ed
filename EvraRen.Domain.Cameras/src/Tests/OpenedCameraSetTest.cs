/*
 * NUnit fixture for OpenedCameraSet holding one test of its group-to-camera mapping.
 */
namespace EvraRen.Domain.Cameras.Tests
{
    using NUnit.Framework;

    [TestFixture]
    public class OpenedCameraSetTest
    {
        [Test]
        public void OpenedCameraSet_CreateGroupToCameraMapping_IsCorrect()
        {
        }
    }
}
