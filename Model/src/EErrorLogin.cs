/*
 * Login failure codes, all negative; there is no success member here.
 */
namespace Model
{
    public enum EErrorLogin
    {
        GeneralError = -1,
        AccountNotFound = -2,
        AccountIsLocked = -3,
        IPIsBlocked = -4
    }
}
