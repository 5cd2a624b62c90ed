/*
 * NUnit tests for ProjectInfoFromEveryNthFrame, covering rejection of an empty file path and the
 * rounded-up frame count.
 */
using System;
using EvraRen.Domain.DataTypes.ProjectInfo;
using NUnit.Framework;

namespace EvraRen.Domain.DataTypes.ProjectInfo.Test
{

    [TestFixture]
    public class ProjectFromEveryNthFrameTest
    {
        private void CreateProjectInfoEmptyName()
        {
            ProjectInfoFromEveryNthFrame fromEveryNthFrame = new ProjectInfoFromEveryNthFrame("", 1, 2, false, false);
        }

        [Test()]
        public void EmptyNameTest()
        {
            // The derived constructor never checks the path, so this exercises the CopyProjectInfo
            // base constructor.
            Assert.Throws(typeof(ArgumentException), CreateProjectInfoEmptyName);
        }

        [Test()]
        public void FrameIndicesTest()
        {
            ProjectInfoFromEveryNthFrame fromNthFrame = new ProjectInfoFromEveryNthFrame("asdf", 2, 10, false, false);
            // (10 + 1) / 2 = 5 indices, stepping by 2.
            Assert.AreEqual(new[] { 0, 2, 4, 6, 8 }, fromNthFrame.FrameIndices);
            // this is to catch the off by 1 error.
            fromNthFrame = new ProjectInfoFromEveryNthFrame("asdf", 15, 10, false, false);
            // (10 + 14) / 15 = 1, so an n larger than the frame count still keeps frame 0.
            Assert.AreEqual(new[] { 0 }, fromNthFrame.FrameIndices);
            fromNthFrame = new ProjectInfoFromEveryNthFrame("asdf", 1, 1, false, false);
            // (1 + 0) / 1 = 1 index.
            Assert.AreEqual(new[] { 0 }, fromNthFrame.FrameIndices);
        }
    }
}
