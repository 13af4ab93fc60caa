// Stand-in for the directory server's client library (the server can't be had here): the
// appearance settings of a module, by property name.
using System;
using System.Collections;

namespace DirectoryServer.ProjectManagement
{
    [Serializable]
    public class AppearanceSettings
    {
        private SortedList m_settings = new SortedList();

        public SortedList Settings
        {
            get { return m_settings; }
        }
    }
}
