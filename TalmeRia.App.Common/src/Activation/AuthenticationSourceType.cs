/*
 * The two modes a source offers: code entry alone, or login.
 */
namespace TalmeRia.App.Common.Activation
{
    public enum AuthenticationSourceType
    {
        Code,
        Login
    }
}
