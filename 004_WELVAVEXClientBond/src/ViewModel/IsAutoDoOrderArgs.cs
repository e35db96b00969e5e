/*
 * Wraps one boolean flag in an object that can be passed around.
 */
namespace WELVAVEX.Client.Bond.ViewModel
{
    public class IsAutoDoOrderArgs
    {
        /// <summary>
        /// A public field, not a property; it is false until set.
        /// </summary>
        public bool IsAuto;
    }
}
