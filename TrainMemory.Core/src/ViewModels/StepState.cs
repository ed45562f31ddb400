/*
 * Four step states; Default is the zero value, so an unset StepState field starts there.
 */
namespace TrainMemory.Core.ViewModels
{
    public enum StepState
    {
        Default,
        InProgress,
        Paused,
        Finished
    }
}
