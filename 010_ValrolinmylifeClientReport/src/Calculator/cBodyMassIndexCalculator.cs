/*
 * Computes body mass index as kilograms divided by squared meters, rounded to two places with
 * midpoints away from zero, and inverts it to get a weight from an index and a height.
 */
using System;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Report.Calculator
{
    public static class cBodyMassIndexCalculator
    {
        public static decimal GetBodyMassIndex (sWeight pWeight, sHeight pHeight)
        {
            decimal ldResult = new decimal();
            // A zero height yields zero instead of dividing.
            if (pHeight.AsCentimeters == decimal.Zero)
                return decimal.Zero;
            // Any exception from the arithmetic is swallowed, so the zero result is returned.
            try
            {
                // 70 kg at 1.75 m gives 70 / 3.0625 = 22.857…, rounded to 22.86.
                ldResult = decimal.Divide (pWeight.AsKilograms, decimal.Multiply (pHeight.AsMeters, pHeight.AsMeters));
            }
            catch(Exception)
            {                
            }
            return decimal.Round (ldResult, 2, MidpointRounding.AwayFromZero);
        }

        public static sWeight GetWeight (decimal pBodyMassIndex, sHeight pHeight)
        {
            return sWeight.FromKilograms (decimal.Round (decimal.Multiply (pBodyMassIndex, decimal.Multiply (pHeight.AsMeters, pHeight.AsMeters)), 2, MidpointRounding.AwayFromZero));
        }
    }
}
