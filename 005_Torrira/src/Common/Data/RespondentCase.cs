/*
 * Holds one interviewed respondent's call outcome and answers, and saves them as new rows through
 * RespondentCaseDB. Answers live in a hashtable keyed by "alias:row:mention". GetHashKey builds
 * those keys and SplitHashKey splits them back when rows are written. Each key maps to an Answer
 * holding the response text and its open-ended text. Every property setter except ProjectId calls
 * MarkUpdated before storing, and Insert hands all SQL to RespondentCaseDB and keeps the key it
 * returns.
 */
using System;
using System.Collections;
using System.Data;

using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
	[Serializable]
	public class RespondentCase : DataObject
	{
		/// <summary>
		/// One stored response; both fields start as "", so reading a half-filled entry never
		/// yields null.
		/// </summary>
		public class Answer
		{
			public string content = "";
			public string openend = "";
		}

		protected int id;
		protected int projectid;
		protected DateTime lastinterviewstartdatetime;
		protected DateTime lastinterviewenddatetime;
		protected uint agentid;
		protected bool touched;
		protected string lastinterviewresultcode;
		protected int callcount;
		protected int clientid;

		/// <summary>
		/// Keyed by strings from GetHashKey and exposed through Answers, so any entry added there
		/// directly must follow the same key shape.
		/// </summary>
		protected Hashtable answers;

		//abstracting get/set on hashtable
		//GetQuestionAnswer(key) - given key will return answer
		protected string GetQuestionAnswer(string key)
		{
			// The Hashtable indexer returns null for a missing key, which is read here as an empty
			// answer.
			Answer a = (Answer)answers[key];
			if (a == null)
				return "";
			else
				return a.content;
		}

		protected string GetQuestionOpenEnd(string key)
		{
			Answer a = (Answer)answers[key];
			if (a == null)
				return "";
			else
				return a.openend;
		}

		protected void SetQuestionAnswer(string key, string answer)
		{
			Answer a = (Answer)answers[key];
			// Add is reached only when the key is absent, so it never throws for a duplicate; a
			// new entry keeps its other field as "".
			if (a == null) //create one if needed
			{
				a = new Answer();
				answers.Add(key, a);
			}
			a.content = answer;
		}

		protected void SetQuestionOpenEnd(string key, string openend)
		{
			Answer a = (Answer)answers[key];
			if (a == null) //create one if needed
			{
				a = new Answer();
				answers.Add(key, a);
			}
			a.openend = openend;
		}


		//Splits up the hashtable key into its constituent 'alias','row', and 'mention'
		public static void SplitHashKey(string key, ref string alias,
			ref string row, ref string mention)
		{
			// At most three parts, so any further colons stay in the mention: "Q1:2:3" gives "Q1",
			// "2", "3", and "Q1" gives "Q1", "", "". An alias holding ':' will not split back to
			// itself.
			string[] parts = key.Split(new char[] { ':' }, 3);
			if (parts.Length > 0)
				alias = parts[0];
			else
				alias = "";
			if (parts.Length > 1)
				row = parts[1];
			else
				row = "";
			if (parts.Length > 2)
				mention = parts[2];
			else
				mention = "";
		}

		//Builds a hashtable key from a given alias,row,mention
		public static string GetHashKey(string alias, int row, int mention)
		{
			// For example alias "Q1", row 2, mention 3 gives "Q1:2:3".
			return alias + ":" + row.ToString() + ":" + mention.ToString();
		}

		public RespondentCase()
		{
			answers = new Hashtable();
		}

		public int Id
		{
			get { return id; }
			set { MarkUpdated(); id = value; }
		}

		public int ClientId
		{
			get { return clientid; }
			set { MarkUpdated(); clientid = value; }
		}

		public uint AgentId
		{
			get { return agentid; }
			set { MarkUpdated(); agentid = value; }
		}

		public DateTime LastInterviewStartDateTime
		{
			get { return lastinterviewstartdatetime; }
			set { MarkUpdated(); lastinterviewstartdatetime = value; }
		}

		public DateTime LastInterviewEndDateTime
		{
			get { return lastinterviewenddatetime; }
			set { MarkUpdated(); lastinterviewenddatetime = value; }
		}

		public bool Touched
		{
			get { return touched; }
			set { MarkUpdated(); touched = value; }
		}

		public string LastInterviewResultCode
		{
			get { return lastinterviewresultcode; }
			set { MarkUpdated(); lastinterviewresultcode = value; }
		}

		public int CallCount
		{
			get { return callcount; }
			set { MarkUpdated(); callcount = value; }
		}

		public int ProjectId
		{
			get { return projectid; }
			set { projectid = value; }
		}

		public Hashtable Answers
		{
			get { return answers; }
		}

		//Methods to Get/Set using alias,row,mention
		public string GetQuestionAnswer(string alias, int row, int mention)
		{
			return GetQuestionAnswer(GetHashKey(alias, row, mention));
		}

		public string GetQuestionOpenEnd(string alias, int row, int mention)
		{
			return GetQuestionOpenEnd(GetHashKey(alias, row, mention));
		}

		public void SetQuestionAnswer(string alias, int row, int mention, string answer)
		{
			SetQuestionAnswer(GetHashKey(alias, row, mention), answer);
		}

		public void SetQuestionOpenEnd(string alias, int row, int mention, string openend)
		{
			SetQuestionOpenEnd(GetHashKey(alias, row, mention), openend);
		}

		public override void Delete(IDbTransaction transaction)
		{
		}

		public override void Insert(IDbTransaction transaction)
		{
			// Also assigns Id from the table's maximum when it is 0, going through the Id setter.
			PrimaryKey = RespondentCaseDB.Insert(transaction, this);
		}

		public override void Update(IDbTransaction transaction)
		{
		}
	}
}
