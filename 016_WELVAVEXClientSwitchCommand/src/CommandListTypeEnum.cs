/*
 * Names three command-list kinds, numbered 0 to 2 in declaration order.
 */
namespace WELVAVEX.Client.SwitchCommand
{
    public enum CommandListTypeEnum
    {
        FileImptType,
        BasketTmpType,
        PosiTrancType,
    }
}
