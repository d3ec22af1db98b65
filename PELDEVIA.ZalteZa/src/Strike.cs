/*
 * One strike value paired with the timestamp it was recorded at.
 */
namespace PELDEVIA.ZalteZa
{public class Strike
    {
        public double StrikeValue { get; set; }

        public long TimeStamp { get; set; }

        public Strike(double strike, long timeStamp)
        {
            StrikeValue = strike;
            TimeStamp = timeStamp;
        }
    }
}
