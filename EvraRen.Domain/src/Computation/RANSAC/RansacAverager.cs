/*
 * Finds a robust model for noisy data by the RANSAC consensus method, and RansacAverager applies
 * it to plain numbers. Each iteration fits a model to a random subset of the data and then tests
 * every point against that model. The largest inlier set that reaches the required size is kept,
 * and the model is refitted on just those points. A subclass supplies MinimumSubsetSize, Fit and
 * Validate, and Compute calls them in that order within each iteration. RansacAverager uses the
 * arithmetic mean as its model, with a fixed absolute tolerance around it.
 */
using System;
using System.Linq;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.Computation.RANSAC
{
    public class RansacAverager : RansacComputer<double, double?>
    {
        /// <summary>
        /// Inclusive tolerance around the mean. Zero is allowed, and then only points exactly equal
        /// to the mean count as inliers.
        /// </summary>
        private readonly double _maxInlierError;

        public RansacAverager(double maxInlierError)
        {
            LegacyContract.Requires<ArgumentException>(maxInlierError >= 0);
            _maxInlierError = maxInlierError;
        }

        protected override int MinimumSubsetSize
        {
            get { return 1; }
        }

        /// <summary>
        /// Compute only calls this with non-empty arrays, so Average always has a value here.
        /// </summary>
        protected override double? Fit(double[] data)
        {
            return data.Average();
        }

        protected override bool Validate(double point, double? model)
        {
            if (!model.HasValue)
                return false;
            // With mean 10 and tolerance 0.5, the point 10.5 is an inlier and 10.6 is not.
            return Math.Abs(point - model.Value) <= _maxInlierError;
        }
    }

    public abstract class RansacComputer<TDataPoint, TModel>
    {
        protected abstract int MinimumSubsetSize { get; }

        /// <summary>
        /// Minimal subsets, 100 iterations (a majority of inliers is then found almost surely),
        /// and the whole data fitted when no subset gathers the required inliers.
        /// </summary>
        public TModel Compute(TDataPoint[] data, int requiredInliers)
        {
            return Compute(data, requiredInliers, MinimumSubsetSize, 100, true);
        }

        public TModel Compute(TDataPoint[] data, int requiredInliers, int randomSubsetSize, int iterations, bool fallbackToWholeData)
        {
            // The inlier mask is discarded because neither public overload exposes it.
            bool[] dummy;
            return Compute(data, requiredInliers, randomSubsetSize, iterations, fallbackToWholeData, out dummy);
        }

        private TModel Compute(TDataPoint[] data, int requiredInliers, int randomSubsetSize, int iterations, bool fallbackToWholeData, out bool[] inliers)
        {
            if (data == null) throw new ArgumentNullException("data");
            LegacyContract.Requires<ArgumentException>(data.Length != 0);
            LegacyContract.Requires<ArgumentException>(requiredInliers > 0);
            LegacyContract.Requires<ArgumentException>(randomSubsetSize >= MinimumSubsetSize);
            LegacyContract.Requires<ArgumentException>(iterations > 0);
            LegacyContract.Requires<ArgumentException>(randomSubsetSize <= data.Length);
            LegacyContract.Requires<ArgumentException>(requiredInliers <= data.Length);

            // The counter starts one below the required count, so only an iteration with at least
            // requiredInliers inliers can replace it. Because the test is strict, a later tie
            // keeps the earlier set; with requiredInliers 3, an iteration with 3 inliers sets this
            // to 3.
            var maxInliers = requiredInliers - 1;
            bool[] bestInliers = null;
            for (int i = 0; i < iterations; i++)
            {
                // Each iteration takes randomSubsetSize items from data.Shuffle() as the sample to
                // fit.
                var subset = data.Shuffle().Take(randomSubsetSize).ToArray();
                var model = Fit(subset);
                var currInliers = new bool[data.Length];
                var inlierCount = 0;
                for (int j = 0; j < data.Length; j++)
                {
                    currInliers[j] = Validate(data[j], model);
                    if (currInliers[j])
                        inlierCount++;
                }

                if (inlierCount > maxInliers)
                {
                    maxInliers = inlierCount;
                    bestInliers = currInliers;
                }
            }

            // This is true only when no iteration reached the threshold, which also means
            // bestInliers is still null.
            if (maxInliers < requiredInliers)
            {
                // On fallback every point counts as an inlier because the whole data is fitted;
                // without fallback no point does, and the default model (null for nullable models)
                // is returned.
                inliers = Enumerable.Repeat(fallbackToWholeData, data.Length).ToArray();
                return fallbackToWholeData ? Fit(data) : default(TModel);
            }

            inliers = bestInliers;
            // The final model uses only the points flagged in the best iteration, not the sample
            // that produced them.
            return Fit(data.Where((a, i) => bestInliers[i]).ToArray());
        }

        protected abstract TModel Fit(TDataPoint[] data);

        protected abstract bool Validate(TDataPoint point, TModel model);
    }

    abstract class RAnsacComputerContract<TDataPoint, TModel> : RansacComputer<TDataPoint, TModel>
    {
        protected override int MinimumSubsetSize { get { return 0; } }
        protected override TModel Fit(TDataPoint[] data)
        {
            return default(TModel);
        }

        protected override bool Validate(TDataPoint point, TModel model)
        {
            return false;
        }
    }
}
