/*
 * NUnit tests for ProjectInfoFromSelectedRange, covering inclusive index generation and the range
 * check.
 */
using System;
using EvraRen.Domain.DataTypes.ProjectInfo;
using NUnit.Framework;

namespace EvraRen.Domain.DataTypes.ProjectInfo.Test
{

    [TestFixture]
    public class ProjectFromSelectedRangeTest
    {
        private void CreateProjectInfoWithInvalidRange()
        {
            new ProjectInfoFromSelectedRange("asdf", 10, 1, false, false);            
        }

        private void CreateProjectInfoWithValidRange()
        {
            new ProjectInfoFromSelectedRange("asdf", 1, 1, false, false);            
        }

        [Test()]
        public void FrameIndicesTest()
        {
            ProjectInfoFromSelectedRange fromSelectedRange = new ProjectInfoFromSelectedRange("asdf", 2, 10, false, false);
            // Bounds are inclusive, so 2..10 yields nine indices.
            Assert.AreEqual(new[] { 2, 3, 4, 5,6,7,8,9,10 }, fromSelectedRange.FrameIndices);
            fromSelectedRange = new ProjectInfoFromSelectedRange("asdf", 1, 1, false, false);
            // A single-frame range is valid and yields only its start.
            Assert.AreEqual(new[] { 1 }, fromSelectedRange.FrameIndices);
        }

        [Test()]
        public void InvalidRangeTest()
        {
            // A reversed range throws, while equal bounds pass.
            Assert.Throws(typeof(ArgumentException), CreateProjectInfoWithInvalidRange);
            Assert.DoesNotThrow(CreateProjectInfoWithValidRange);
        }
    }
}
