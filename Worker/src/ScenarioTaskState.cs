/*
 * The states a scenario task can report, from scheduled to completed or faulted.
 */
namespace Worker
{
    public enum ScenarioTaskState
    {
        Scheduled,
        InProgress,
        Completed,
        Faulted
    }
}
