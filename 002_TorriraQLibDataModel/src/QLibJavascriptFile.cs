/*
 * JavaScript file item, created New with ID -1 and its FileType preset to Javascript.
 */
namespace Torrira.QLib.DataModel
{
    /// <summary>
    /// JavascriptFile
    /// </summary>
    public class QLibJavascriptFile : QLibFile
    {
        #region -- Constructor --
        public QLibJavascriptFile()
            : base(-1)
        {
            FileType = QLibFileType.Javascript;
        }
        #endregion
    }
}
