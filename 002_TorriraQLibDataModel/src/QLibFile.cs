/*
 * Base for file items: holds the file content, null until set, and a file type. Changing
 * FileContent marks an Unmodified file Modified, while FileType is set without affecting state and
 * is preset by each subclass constructor.
 */
namespace Torrira.QLib.DataModel
{
    public class QLibFile : QLibItem
    {
        #region -- Fields --
        private string m_fileContent = null;

        private QLibFileType m_fileType;
        #endregion

        #region -- Constructor --
        public QLibFile(int _id)
            : base(_id)
        {
        }
        #endregion

        #region -- Properties)--
        public string FileContent
        {
            get { return m_fileContent; }
            set
            {
                if (m_fileContent != value)
                {
                    m_fileContent = value;
                    SetStateModified();
                }
            }
        }

        public QLibFileType FileType
        {
            get { return m_fileType; }
            set { m_fileType = value; }
        }
        #endregion
    }
}
