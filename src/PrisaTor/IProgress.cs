/*
 * Callback for reporting percent progress by stage and for setting status text.
 */
namespace PrisaTor
{
    internal interface IProgress
    {
        bool updateProgress(int percent, int stage);

        bool setLable(string info);
    }
}
