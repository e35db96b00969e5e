/*
 * Carries a single T0BasicDlgViewModel reference in a public field.
 */
namespace WELVAVEX.Client.T0Order
{
    public class T0DlgCloseedEventArg
    {
        public T0BasicDlgViewModel ViewModel;
    }
}
