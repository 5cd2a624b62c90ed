/*
 * NUnit tests for ProjectInfoFromFirstNOfBatch, covering frame selection per batch and the null
 * check on batch ids.
 */
using System;
using EvraRen.Domain.DataTypes.ProjectInfo;
using NUnit.Framework;

namespace EvraRen.Domain.DataTypes.ProjectInfo.Test
{

    [TestFixture]
    public class ProjectFromFirstNOfBatchTest
    {
        private void CreateProjectInfoWithInvalidBatchIndices()
        {
            new ProjectInfoFromFirstNOfBatch("asdf", 10, null, false, false);
        }

        [Test()]
        public void FrameIndicesTest()
        {
            int[] batchIndices = new int[]{0,0,0,0,1,1,1,1,2,2,2,2,3,3,3 };
            ProjectInfoFromFirstNOfBatch fromFirstBatch = new ProjectInfoFromFirstNOfBatch("asdf", 2, batchIndices, false, false);
            // Batches of 4, 4, 4 and 3 frames with n = 2 keep the first two frames of each batch,
            // which start at 0, 4, 8 and 12.
            Assert.AreEqual(new[] {0,1, 4, 5, 8, 9, 12, 13 }, fromFirstBatch.FrameIndices);
       
            batchIndices = new int[] { 0, 1, 2, 3 };
            fromFirstBatch = new ProjectInfoFromFirstNOfBatch("asdf", 5, batchIndices, false, false);
            // Each frame is its own batch and n = 5 exceeds the list, so every frame is kept.
            Assert.AreEqual(new[] { 0, 1, 2, 3 }, fromFirstBatch.FrameIndices);
        }

        [Test()]
        public void InvalidRangeTest()
        {
            // A null batch list must fail before any index is read.
            Assert.Throws(typeof(ArgumentNullException), CreateProjectInfoWithInvalidBatchIndices);
        }
    }
}
