/*
 * Folder item in the library tree, built from an ID and a name with no further data.
 */
namespace Torrira.QLib.DataModel
{
    /// <summary>
    /// Item folder
    /// </summary>
    public class QLibItemFolder : QLibItem
    {
        #region -- Constructor(s) --
        public QLibItemFolder(int _id, string _name)
            : base(_id)
        {
            this.Name = _name;
        }
        #endregion
    }
}
