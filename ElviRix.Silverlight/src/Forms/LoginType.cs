/*
 * Internal two-value enum that chooses between Login and NewAccount.
 */
namespace ElviRix.Silverlight.Forms
{
    internal enum LoginType
    {
        Login,
        NewAccount
    }
}
