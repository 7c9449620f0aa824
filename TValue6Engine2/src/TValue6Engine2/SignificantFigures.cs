using System;

namespace TValue6Engine2
{
    /// <summary>
    /// SignificantFigures - rounds a value to a number of significant figures.
    /// </summary>
    internal class SignificantFigures
    {
        private double _Value;
        private int _NumberSignificantFigures = Global.SIGNIFICANT_DIGITS;

        public bool UseScientificNotation { get; set; }

        public SignificantFigures(double value)
        {
            _Value = value;
        }

        public void SetNumberSignificantFigures(int numberSignificantFigures)
        {
            _NumberSignificantFigures = numberSignificantFigures;
        }

        public double ToDouble()
        {
            // Zero, NaN and infinities are returned unchanged because Log10 of them gives no
            // usable digit count.
            if (_Value == 0.0 || double.IsNaN(_Value) || double.IsInfinity(_Value))
            {
                return _Value;
            }

            // Example with 3 figures: 1234.5678 gives floor(3.09)+1 = 4 digits and scale 10^(4-3)
            // = 10, so 123.45678 rounds to 123, giving 1230. With 2 figures, 0.004567 gives
            // floor(-2.34)+1 = -2 digits and scale 1e-4, so 45.67 rounds to 46, giving 0.0046.
            int digitsBeforeDecimal = (int)Math.Floor(Math.Log10(Math.Abs(_Value))) + 1;
            double scale = Math.Pow(10.0, digitsBeforeDecimal - _NumberSignificantFigures);
            return Math.Round(_Value / scale, MidpointRounding.AwayFromZero) * scale;
        }
    }
}
