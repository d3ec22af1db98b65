/*
 * Direction of the latest move, Up or Down, or None; OptionData carries it.
 */
namespace Model
{
    public enum EStrikeTrend
    {
        Up,
        Down,
        None
    }
}
