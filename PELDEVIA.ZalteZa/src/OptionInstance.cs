/*
 * Holds the strike history of one option instance. Every added strike goes to Strikes, but a chart
 * point is also added to ChartStrikes only while IsEndOfSnapshot is true, so strikes added before
 * then are never charted. ClearStrikes empties both lists and resets FirstStrikeTimeStamp to zero.
 */
using System.Collections.Generic;
using System;

namespace PELDEVIA.ZalteZa
{
    public class OptionInstance
    {
        public int OptionInstanceID { get; set; }

        public List<Strike> Strikes { get; set; }

        public List<double[]> ChartStrikes { get; set; }

        public bool IsEndOfSnapshot { get; set; }

        public long FirstStrikeTimeStamp { get; set; }

        public OptionInstance(int optionInstanceID)
        {
            OptionInstanceID = optionInstanceID;
            Strikes = new List<Strike>();
            ChartStrikes = new List<double[]>();
            IsEndOfSnapshot = false;
        }

        public void ClearStrikes()
        {
            Strikes.Clear();
            ChartStrikes.Clear();
            FirstStrikeTimeStamp = 0;
        }

        public void AddStrike(double strike,long timeStamp)
        {
            AddStrike(new Strike(strike, timeStamp));    
        }

        public void AddStrike(Strike strike)
        {
            try
            {
                Strikes.Add(strike);

                if (IsEndOfSnapshot)
                {
                    // TimeStamp / 1000 is long division done before widening to double, so 12345
                    // becomes 12, not 12.345.
                    ChartStrikes.Add(new double[] { strike.TimeStamp / 1000, strike.StrikeValue });
                }
            }
            catch (Exception ex)
            {
                ZalteZa.Logger.LogError("Add Strike - unexpected Error", ex);
            }
        }

        public Strike getLastStrike()
        {
            // Returns null when no strike has been added yet.
            if (Strikes.Count > 0)
                return Strikes[Strikes.Count-1];
            return null;
        }

        public List<Strike> getAllStrikes()
        {
            // Returns the live list, so changes made by the caller affect this instance.
            return Strikes;
        }
    }
}
