// Stand-in for the interview-simulation engine (it can't be had here): the states of a
// simulation as the business layer reads them.
namespace Torrira.Interview.Simulation
{
    public enum SimulationStatus
    {
        InProgress,
        InPause,
        Finished,
        Aborted,
        Error
    }
}
