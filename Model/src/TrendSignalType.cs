/*
 * Direction as a sign, Up 1 and Down -1; the default zero matches neither.
 */
namespace Model
{
    public enum TrendSignalType
    {
        Up = 1,
        Down = -1,
    }
}
