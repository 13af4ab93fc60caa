using System;
using System.Collections.Generic;
using Torrira.Business.Quota;
using Torrira.Common.Logging;

namespace Torrira.Business.Quotas
{
	/// <summary>
	/// Holds pending changes for one project in the order they were added, so the last entry is the
	/// one LatestChangeInfo reports.
	/// </summary>
	[Serializable]
	public class ChangeManager
	{
		private readonly List<IChange> changeList = new List<IChange>();

		private readonly int projectId;

		public ChangeManager(int _projectId)
		{
			projectId = _projectId;
		}

		public int ProjectId => projectId;

		public void Add(IChange _newChange, bool _allowDuplicate)
		{
			// When duplicates are not allowed, only the first stored change with the same key is
			// dropped, and the new one goes to the end.
			if (!_allowDuplicate)
			{
				foreach (IChange change in changeList)
				{
					if (change.Key == _newChange.Key)
					{
						changeList.Remove(change);
						break;
					}
				}
			}

			changeList.Add(_newChange);
		}

		public bool HasPendingChanges()
		{
			return changeList.Count > 0;
		}

		public void AcceptAllChanges()
		{
			// Iterates a copy because RemoveChange edits the list during the loop.
			foreach (IChange changeInfo in changeList.ToArray())
			{
				if (changeInfo.Execute())
				{
					RemoveChange(changeInfo);
				}
				else
				{
					VxLogger.Instance.LogError("Error saving change: " + changeInfo);
				}
			}
			// Changes whose Execute returned false are logged and then discarded here as well, so
			// the list is always empty afterwards.
			changeList.Clear();
		}

		public void RemoveChange(IChange _changeInfo)
		{
			changeList.Remove(_changeInfo);
		}

		/// <summary>
		///	Gets a specific Quota change
		/// </summary>
		/// <returns>The Quota change or null</returns>
		public InterviewerQuotasChange GetChange(string _key)
		{
			// Every stored change must be an InterviewerQuotasChange, because any other IChange
			// type makes this cast throw. Only the first match is returned.
			foreach (InterviewerQuotasChange change in changeList)
			{
				if (change.Key == _key)
				{
					return change;
				}
			}
			return null;
		}

		/// <summary>
		///	Gets the last, most recent change the user made.
		///	This is useful for allowing the user to undo the most recent change.
		/// </summary>
		/// <returns>The most recent change or null</returns>
		private IChange LastChange
		{
			get
			{
				if (changeList.Count > 0)
				{
					int indexOfLastChange = changeList.Count - 1;
					return changeList[indexOfLastChange];
				}
				return null;
			}
		}

		/// <summary>
		///	Returns the change made by the latest change
		///	This is useful for allowing the user to undo the most recent change.
		/// </summary>
		/// <returns>String descibing the latest change</returns>
		public string LatestChangeInfo()
		{
			IChange lastChange = LastChange;
			if (lastChange != null)
			{
				return lastChange.ToString();
			}
			return string.Empty;
		}

		/// <returns>Integer representing how many changes you have</returns>
		public int ChangeCount
		{
			get
			{
				return changeList.Count;
			}
		}

		/// <summary>
		///	Remove all changes from the list, useful for handling cancel
		/// </summary>
		public void CancelAllChanges()
		{
			changeList.Clear();
		}

		/// <returns>A copy of the change list</returns>
		public List<IChange> ChangeList => new List<IChange>(changeList);

		public List<InterviewerQuotasChange> GetChanges(string _key)
		{
			List<InterviewerQuotasChange> changesToReturn = new List<InterviewerQuotasChange>();

			// Same cast rule as GetChange. Returns every match in insertion order, or an empty
			// list.
			foreach (InterviewerQuotasChange change in changeList)
			{
				if (change.Key == _key)
				{
					changesToReturn.Add(change);
				}
			}

			return changesToReturn;
		}
	}
}
