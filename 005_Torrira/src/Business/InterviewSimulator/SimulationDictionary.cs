/*
 * Keeps one user simulation per project id and raises an add or remove event around each change,
 * so subscribers can react when a simulation starts or ends. A project counts as busy while its
 * observer reports InProgress or InPause. AddItem refuses to replace a busy entry, AbortSimulation
 * acts only on a busy one, and CleanUpSimulation removes only one that is no longer busy. The
 * class adds no locking of its own, so callers sharing one instance must serialize access
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Web.SessionState;
using Torrira.Interview.Simulation;

namespace Torrira.Business.InterviewSimulator
{
    public class SimulationDictionary : Dictionary<int, UserSimulation>
    {
        public delegate void AddEventHandler(object sender, SimulatorEventArgs e);
        public event AddEventHandler OnAddEvent;

        public delegate void RemoveEventHandler(object sender, SimulatorEventArgs e);
        public event RemoveEventHandler OnRemoveEvent;

        public SimulationDictionary()
        {

        }

        /// <summary>
        /// Throws on a null value, or when the project's current entry is still running or paused;
        /// an entry that has finished, errored or been aborted is overwritten.
        /// </summary>
        public void AddItem(int _key, UserSimulation _value)
        {
            if (_value == null)
            {
                throw new ArgumentException("Simulation Observer cannot be null.", "_value");
            }

            //check if there is already a simulation running for this project
            if (ContainsKey(_key))
            {
                if (this[_key].Observer.Status == SimulationStatus.InProgress ||
                    this[_key].Observer.Status == SimulationStatus.InPause)
                {
                    throw new Exception("There is already an active simulation for this projet.");
                }
            }


            // The add event fires before the value is stored, so a handler that throws leaves the
            // dictionary unchanged.
            OnAddEvent(this, new SimulatorEventArgs(_value));

            if (ContainsKey(_key))
            {
                this[_key] = _value;
            }
            else
            {
                this.Add(_key, _value);
            }


        }

        public void RemoveItem(int _key)
        {
            if (!ContainsKey(_key))
            {
                return;
            }

            // The event carries the entry before it is removed, so handlers can still read its
            // final status and its registered sessions.
            OnRemoveEvent(this, new SimulatorEventArgs(this[_key]));
            this.Remove(_key);
        }

        public bool HasActiveSimulation(int _key)
        {
            if (ContainsKey(_key))
            {
                if (this[_key].Observer.Status == SimulationStatus.InProgress ||
                    this[_key].Observer.Status == SimulationStatus.InPause)
                {
                    return true;
                }
            }
            return false;
        }

        public object[] GetSimulationStatus(int _projectId, int _userId, bool _isAdmin)
        {
            if (ContainsKey(_projectId))
            {
                // Callers read this array by position: status as int, current progress, completed
                // count, simulated record count, whether this user may act on it (an admin or the
                // user who started it), then the error message.
                object[] status =
                {       (int)this[_projectId].Observer.Status,
                        this[_projectId].Observer.CurrentProgress,
                        this[_projectId].Observer.CompletedCount,
                        this[_projectId].Observer.SimulatedRecordsCount,
                        _isAdmin || _userId == this[_projectId].UserId,
                        this[_projectId].Observer.ErrorMessage
                };
                return status;
            }
            return null;
        }

        public void AbortSimulation(int _projectId, HttpSessionState _session)
        {
            if (ContainsKey(_projectId))
            {
                if (this[_projectId].Observer.Status == SimulationStatus.InProgress ||
                    this[_projectId].Observer.Status == SimulationStatus.InPause)
                {
                    // Registers the aborting session so it also gets the end-of-simulation notice
                    // when the entry is later removed; a session that is already present is not
                    // added again.
                    if (_session != null && !this[_projectId].Sessions.ContainsKey(_session.SessionID))
                    {
                        this[_projectId].Sessions.Add(_session.SessionID, _session);
                    }
                    this[_projectId].Observer.Abort();
                }
            }
        }

        public void CleanUpSimulation(int _projectId)
        {
            if (ContainsKey(_projectId))
            {
                if (this[_projectId].Observer.Status != SimulationStatus.InProgress &&
                    this[_projectId].Observer.Status != SimulationStatus.InPause)
                {
                    RemoveItem(_projectId);
                }
            }
        }
    }


}
