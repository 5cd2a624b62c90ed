using System;

namespace EvraRen.Domain.HwDevices
{
    /// <summary>
    /// Delegate which is used to provide a step for the next calculation.
    /// </summary>
    /// <returns>Value which shall be added to the integrator.</returns>
    public delegate double? ProvideIncrementValueDelegate();

    /// <summary>
    /// Integrates an increment value over an index for multiple calculation cycles
    /// for a given index range. The index must be ever increasing.
    /// </summary>
    public class IndexedIncrementValueIntegrator
    {
        /// <summary>
        /// Creates a new IndexedIncrementValueIntegrator instance.
        /// </summary>
        public IndexedIncrementValueIntegrator()
        {
            // Starts at index 0 with value 0, so a first call for index n sums n increments.
            Init(0, 0);
        }

        /// <summary>
        /// Initializes the internal state of the integrator.
        /// </summary>
        /// <param name="indexWhichYieldsInitValue">The index which is considered to fit to an init value.</param>
        /// <param name="initValue">The value used as a start value for the integration.</param>
        public void Init(int indexWhichYieldsInitValue, double initValue)
        {
            _lastIndex = indexWhichYieldsInitValue;
            _lastValue = initValue;
        }

        /// <summary>
        /// Calculates the integral for a given index and the given increment function.
        /// </summary>
        /// <param name="index">The index for which the integral has to be calculated.</param>
        /// <param name="incrementProvider">The method used for calculated individual steps.</param>
        /// <returns>The integrated value plus the initial value or null if the increment provider returns a null value as well.</returns>
        public double? GetNextValue(int index, ProvideIncrementValueDelegate incrementProvider)
        {
            // A call with the same index takes no steps. The provider is then not called and the
            // current value is returned.
            int indexDifference = index - _lastIndex;
            if (indexDifference < 0)
            {
                throw new ArgumentException("The method must be called with ever increasing or the same index to ensure consistency.", "index");
            }

            double stepSum = 0.0;

            // The provider is called once per index step; for example 11 to 14 calls it three
            // times.
            while (indexDifference-- > 0)
            {
                var step = incrementProvider();
                if (step.HasValue)
                {
                    stepSum += step.Value;
                }
                else
                {
                    // Returns before updating the state, so the partial sum is dropped and the
                    // next call integrates again from the last successful index.
                    return null;
                }
            }

            _lastValue += stepSum;
            // From here on, only this index or higher is accepted.
            _lastIndex = index;
            return _lastValue;
        }

        private int _lastIndex;
        private double _lastValue;
    }
}
