// Stand-in for the interview-simulation engine (it can't be had here): the observer of one
// project's simulation, which the engine fills while it runs; no engine runs here.
using System;

namespace Torrira.Interview.Simulation
{
    [Serializable]
    public class SimulationObserver
    {
        private int m_projectId;
        private SimulationStatus m_status = SimulationStatus.InProgress;

        public SimulationObserver(int _projectId)
        {
            m_projectId = _projectId;
        }

        public int ProjectId
        {
            get { return m_projectId; }
        }

        public SimulationStatus Status
        {
            get { return m_status; }
        }

        public int CurrentProgress { get; set; }

        public int CompletedCount { get; set; }

        public int SimulatedRecordsCount { get; set; }

        public string ErrorMessage { get; set; }

        public void Abort()
        {
            m_status = SimulationStatus.Aborted;
        }
    }
}
