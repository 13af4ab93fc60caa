/*
 * Include file item, created New with ID -1 and its FileType preset to Include.
 */
namespace Torrira.QLib.DataModel
{
    /// <summary>
    /// Include file
    /// </summary>
    public class QLibIncludeFile : QLibFile
    {
        #region -- Constructor --
        public QLibIncludeFile()
            : base(-1)
        {
            FileType = QLibFileType.Include;
        }
        #endregion
    }
}
