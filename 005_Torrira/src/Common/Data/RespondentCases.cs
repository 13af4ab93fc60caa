/*
 * Typed collection that holds RespondentCase objects; it adds no loading methods.
 */
using System;

using Torrira.Common.DataLayer;

namespace Torrira.Common.Data
{
	[Serializable]
	public class RespondentCases : DataCollection
	{
		public RespondentCases()
		{
			ObjectType = typeof(RespondentCase);
		}
	}
}
