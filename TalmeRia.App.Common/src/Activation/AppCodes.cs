/*
 * Pairs an older and a newer AppCode; the activator accepts either one but always activates with
 * New.
 */
namespace TalmeRia.App.Common.Activation
{
    public class AppCodes
    {
        public AppCode Old { get; set; }
        public AppCode New { get; set; }
    }
}
