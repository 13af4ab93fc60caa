// Stand-in for the directory server's client library (the server can't be had here): a project or
// module; its questionnaire is the field QuestionnaireId on it or on the nearest item above.
using System;
using System.Xml.Linq;

namespace DirectoryServer
{
    [Serializable]
    public class VxProject : IVxProject
    {
        private uint m_id;
        private uint m_parentId;
        private string m_name;
        private uint m_questionnaireId;

        internal VxProject(XElement _project)
        {
            m_id = DirectoryStore.Id(_project);
            m_parentId = DirectoryStore.ParentId(_project);
            m_name = DirectoryStore.Name(_project);
            m_questionnaireId = (uint)DirectoryStore.Int(DirectoryStore.FieldUp(_project, "QuestionnaireId"));
        }

        public uint ID
        {
            get { return m_id; }
        }

        public uint ParentID
        {
            get { return m_parentId; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public uint QuestionnaireId
        {
            get { return m_questionnaireId; }
        }

        /// <summary>
        /// Null when the project has no questionnaire.
        /// </summary>
        public IVxQuestionnaire Questionnaire()
        {
            XElement questionnaire = DirectoryStore.Find(m_questionnaireId);
            return questionnaire == null ? null : new VxQuestionnaire(m_questionnaireId, DirectoryStore.Name(questionnaire));
        }
    }
}
