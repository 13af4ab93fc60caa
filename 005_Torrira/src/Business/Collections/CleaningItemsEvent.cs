/*
 * Event data that carries a list of keys and a Cancel flag a handler can set; both are plain
 * read-write properties.
 */
using System;
using System.Collections;

namespace Torrira.Business.Collections
{	
	public class CleaningItemsEvent  : EventArgs
	{

		private IList keys;
		private bool cancel;

		public CleaningItemsEvent(IList _keys)
			: base()
		{
			keys = _keys;
		}


		public IList Keys
		{
			get { return keys; }
			set { keys = value; }
		}

		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}
	}
}
