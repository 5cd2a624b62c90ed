/*
 * NUnit checks of LinearRegressionComputer's partial regression on exactly linear input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using NUnit.Framework;
using TestFixtureAttribute = NUnit.Framework.TestFixtureAttribute;

namespace EvraRen.Domain.Computation.Regression.Tests
{
    [TestFixture]
    public class LinearRegressionUnitTests
    {
        public class Data
        {
            public PartialLinearRegressionResult ExpectedResult { get; set; }
            public int LinearEndIndexTolerance { get; set; }
            public double LineATolerance { get; set; }
            public double LineBTolerance { get; set; }
        }


        [Test]
        public void LinearRegressionComputer_TrivialComputation()
        {
            var input = new List<PointF>();
            for (int n = 0; n < 10; ++n)
            {
                input.Add(new PointF(n, 1 + 2*n));
            }
            
            var computer = new Regression.LinearRegressionComputer();
            computer.AddData(input);

            // Ten points on y = 1 + 2x meet the ten-point minimum. The search starts at endpoint
            // max(5, 10/10) - 1 = 4, whose exact fit has zero deviation, so every later point has
            // zero error and the endpoint grows to 9. The error sign is then zero, so there is no
            // backtracking, and IndexWhereLinearityEnds is 10.
            PartialLinearRegressionResult result = computer.ComputePartial();
            Assert.NotNull(result);
            Assert.AreEqual(1f, result.LineEquation.A);
            Assert.AreEqual(2f, result.LineEquation.B);
            Assert.AreEqual(input.Count, result.IndexWhereLinearityEnds);
        }
    }
}
