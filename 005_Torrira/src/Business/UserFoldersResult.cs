/*
 * Wraps a list of Folder objects so they travel as one result.
 */
using System.Collections.Generic;

namespace Torrira.Business
{
    public class UserFoldersResult
    {
        public IList<Folder> Folders { get; set; }
    }
}
