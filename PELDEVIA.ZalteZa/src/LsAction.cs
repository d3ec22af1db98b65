/*
 * Kinds of change a pushed item can carry, from ADD to RECOVER.
 */
namespace PELDEVIA.ZalteZa
{
    public enum LSAction
    {
        ADD = 0,
        DELETE = 1,
        UPDATE = 2,
        SNAPSHOT = 3,
        RECOVER = 4,
    }
}
