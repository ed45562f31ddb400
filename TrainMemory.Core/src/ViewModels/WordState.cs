/*
 * Five word states; Default is the zero value, so an unset WordState field starts there.
 */
namespace TrainMemory.Core.ViewModels
{
    public enum WordState
    {
        Default,
        Hide,
        Correct,
        Incorrect,
        Pair
    }
}
