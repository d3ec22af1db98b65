/*
 * Single positions are 1 to 4, and combined layouts join their digits, so 13 is LeftUpper plus
 * RightUpper.
 */
namespace Model
{
    public enum EWindowViewMode
    {
        LeftUpper = 1,
        LeftLower,
        RightUpper,
        RightLower,
        LeftUpperAndLeftLower = 12,
        RightUpperAndRightLower = 34,
        LeftUpperAndRightUpper = 13,
        LeftLowerAndRightLower = 24,
        AllFour = 1234
    }
}
