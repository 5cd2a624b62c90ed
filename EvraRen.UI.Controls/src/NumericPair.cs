/*
 * Holds a pair of integers and steps it up or down while keeping its smaller member and its bigger
 * member within separate limits. The in-place methods work out which field is currently smaller,
 * with ties going to FirstValue. They then pass both fields by reference to a shared routine,
 * which applies the mode and clamps each changed field through ChangeClipped. When the two values
 * are equal, the mode is always widened to change both.
 */
namespace EvraRen.UI.Controls
{
    using System;
    using System.Drawing;

    public struct NumericPair : IEquatable<NumericPair>
    {
        public int FirstValue;
        public int SecondValue;

        public NumericPair(int firstValue, int secondValue)
        {
            FirstValue = firstValue;
            SecondValue = secondValue;
        }

        public void IncrementInplace(
            NumericPairUpDownMode mode, int increment,
            int maxValue, int maxOfSmallerValue)
        {
            if (FirstValue <= SecondValue)
                Increment(
                    ref FirstValue, ref SecondValue,
                    mode, increment, maxValue, maxOfSmallerValue);
            else
                Increment(
                    ref SecondValue, ref FirstValue,
                    mode, increment, maxValue, maxOfSmallerValue);
        }

        public void DecrementInplace(
            NumericPairUpDownMode mode, int decrement,
            int minValue, int minOfBiggerValue)
        {
            if (FirstValue <= SecondValue)
                Decrement(
                    ref FirstValue, ref SecondValue,
                    mode, decrement, minValue, minOfBiggerValue);
            else
                Decrement(
                    ref SecondValue, ref FirstValue,
                    mode, decrement, minValue, minOfBiggerValue);
        }

        public Size ToSize()
        {
            return new Size(FirstValue, SecondValue);
        }

        private static void Increment(
            ref int smallerValue, ref int biggerValue,
            NumericPairUpDownMode mode, int increment,
            int maxValue, int maxOfSmallerValue)
        {
            if (smallerValue == biggerValue)
                mode = NumericPairUpDownMode.ModifyBoth;

            switch (mode)
            {
                // With (3,7), ModifySmaller, step 5 and maxOfSmallerValue 6, the smaller value
                // goes from 3 to 8 and is clipped to 6. The bigger value becomes max(7,6)=7,
                // giving (6,7).
                case NumericPairUpDownMode.ModifySmaller:
                    ChangeClipped(ref smallerValue, increment, maxOfSmallerValue, true);
                    biggerValue = Math.Max(biggerValue, smallerValue);
                    break;
                case NumericPairUpDownMode.ModifyBigger:
                    ChangeClipped(ref biggerValue, increment, maxValue, true);
                    break;
                // The smaller member moves first. The bigger one is clipped to maxOfSmallerValue
                // only if it still equals the smaller one. From (5,5) with step 2,
                // maxOfSmallerValue 6 and maxValue 10, the smaller goes from 5 to 7 and is clipped
                // to 6. Then 6≠5, so the bigger goes from 5 to 7 against 10, giving (6,7).
                case NumericPairUpDownMode.ModifyBoth:
                    ChangeClipped(ref smallerValue, increment, maxOfSmallerValue, true);
                    ChangeClipped(
                        ref biggerValue, increment,
                        smallerValue == biggerValue ? maxOfSmallerValue : maxValue, true);
                    break;
            }
        }

        private static void Decrement(
            ref int smallerValue, ref int biggerValue,
            NumericPairUpDownMode mode, int decrement,
            int minValue, int minOfBiggerValue)
        {
            if (smallerValue == biggerValue)
                mode = NumericPairUpDownMode.ModifyBoth;

            switch (mode)
            {
                case NumericPairUpDownMode.ModifySmaller:
                    ChangeClipped(ref smallerValue, decrement, minValue, false);
                    break;
                // Lowering the bigger member below the smaller one drags the smaller down with it,
                // so their order is kept. For example, (4,9) with step 7 and minOfBiggerValue 0
                // makes the bigger 2 and then the smaller min(2,4)=2.
                case NumericPairUpDownMode.ModifyBigger:
                    ChangeClipped(ref biggerValue, decrement, minOfBiggerValue, false);
                    smallerValue = Math.Min(biggerValue, smallerValue);
                    break;
                case NumericPairUpDownMode.ModifyBoth:
                    ChangeClipped(ref biggerValue, decrement, minOfBiggerValue, false);
                    ChangeClipped(
                        ref smallerValue, decrement,
                        smallerValue == biggerValue ? minOfBiggerValue : minValue, false);
                    break;
            }
        }

        /// <summary>
        /// Applies the step, then clamps toward the limit: on increment the result is capped at
        /// clippingValue, and on decrement it is floored at it.
        /// </summary>
        private static void ChangeClipped(
            ref int valueToChange, int absoluteChange, int clippingValue, bool increment)
        {
            try
            {
                if (increment)
                {
                    unchecked
                    {
                        valueToChange += absoluteChange;
                    }
                    if (valueToChange > clippingValue)
                        valueToChange = clippingValue;
                }
                else // decrement
                {
                    unchecked
                    {
                        valueToChange -= absoluteChange;
                    }

                    if (valueToChange < clippingValue)
                        valueToChange = clippingValue;
                }
            }
            catch (OverflowException)
            {
                valueToChange = clippingValue;
            }
        }

        /// <summary>
        /// Both fields are compared in their stored positions, so (2,5) and (5,2) are not equal.
        /// </summary>
        public bool Equals(NumericPair other)
        {
            return (FirstValue == other.FirstValue) &&
                (SecondValue == other.SecondValue);
        }
    }
}
