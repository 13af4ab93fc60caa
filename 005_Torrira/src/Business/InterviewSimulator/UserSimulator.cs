/*
 * Holds the per-user state of an interview simulation: the observer, the user id, the project
 * name, the HTTP sessions attached to it keyed by session ID, and a flag that callers set to mark
 * it removable. SimulatorEventArgs carries one such object with an event.
 */
using System;
using System.Collections.Generic;
using System.Web.SessionState;

using Torrira.Interview.Simulation;
using Torrira.Web.SessionManagement;

namespace Torrira.Business.InterviewSimulator
{
    public class UserSimulation
    {
        private SimulationObserver observer;
        private int userId;
        /// <summary>
        /// Exposed through Sessions, so callers add and remove entries directly. Dictionary.Add
        /// throws on a SessionID that is already present.
        /// </summary>
        private Dictionary<string, HttpSessionState> sessions = new Dictionary<string, HttpSessionState>();
        private string projectName;
        private bool canRemove = false;

        public UserSimulation(SimulationObserver _observer, int _userId, HttpSessionState _session, string _projectName)
        {
            observer = _observer;
            userId = _userId;
            // A null session leaves the dictionary empty rather than adding a null entry.
            if (_session != null)
                sessions.Add(_session.SessionID, _session);
            projectName = _projectName;
        }
        public int UserId
        {
            get { return userId; }
        }
        public SimulationObserver Observer
        {
            get { return observer; }
        }
        public Dictionary<string, HttpSessionState> Sessions
        {
            get { return sessions; }
        }
        public string ProjectName
        {
            get { return projectName; }
        }
        public bool CanRemove
        {
            get { return canRemove; }
            set { canRemove = value; }
        }
    }

    public class SimulatorEventArgs : EventArgs
    {
        private UserSimulation simulationObserver;
        public SimulatorEventArgs(UserSimulation _observer)
        {
            simulationObserver = _observer;
        }
        public UserSimulation SimulationObserver
        {
            get { return simulationObserver; }
        }

    }

}
