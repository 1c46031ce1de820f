using System;

namespace SquareMenu
{
    /// <summary>
    /// Small helpers shared by the square menu controls.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// Largest difference at which two doubles still count as the same value.
        /// </summary>
        private const double DoubleTolerance = 0.000001;

        /// <summary>
        /// Compares two doubles allowing for rounding in the last digits.
        /// </summary>
        public static bool IsDoubleValuesSame(double value1, double value2)
        {
            return Math.Abs(value1 - value2) < DoubleTolerance;
        }
    }
}
