/*
 * Kinds of command-line switch syntax, distinguished by what follows the switch.
 */
namespace SevenZip.CommandLineParser
{
    public enum SwitchType
    {
        Simple,
        PostMinus,
        LimitedPostString,
        UnLimitedPostString,
        PostChar
    }
}
