// Stand-in of the WinForms control suite for this project (not the vendor's code): the toolbars,
// tools and settings of the toolbars manager, and its enums and event.
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
    public enum DockedPosition { Top, Left, Right, Bottom }

    public enum MenuAnimationStyle { Default, None }

    public enum ToolbarStyle { Default, Office2003 }

    public enum ToolDisplayStyle { Default, ImageAndText }

    public class UltraToolbar
    {
        private readonly ToolsCollection m_tools = new ToolsCollection();
        private readonly ToolbarSettingsBase m_settings = new ToolbarSettingsBase();

        public UltraToolbar(string _key)
        {
            this.Key = _key;
        }

        public string Key { get; private set; }
        public int DockedColumn { get; set; }
        public int DockedRow { get; set; }
        public DockedPosition DockedPosition { get; set; }
        public bool ShowInToolbarList { get; set; }

        public ToolsCollection NonInheritedTools
        {
            get { return m_tools; }
        }

        public ToolbarSettingsBase Settings
        {
            get { return m_settings; }
        }

        internal ToolStrip Strip { get; set; }
    }

    public class ToolbarSettingsBase
    {
        public DefaultableBoolean AllowCustomize { get; set; }
        public DefaultableBoolean AllowFloating { get; set; }
        public DefaultableBoolean AllowHiding { get; set; }
        public DefaultableBoolean FillEntireRow { get; set; }
    }

    public class ToolbarSettings
    {
        public ToolDisplayStyle ToolDisplayStyle { get; set; }
    }

    public class UltraToolbarsCollection : Collection<UltraToolbar>
    {
        public void AddRange(UltraToolbar[] _toolbars)
        {
            foreach (UltraToolbar toolbar in _toolbars)
            {
                this.Add(toolbar);
            }
        }
    }

    /// <summary>
    /// Tools by index or by Key.
    /// </summary>
    public class ToolsCollection : KeyedCollection<string, ToolBase>
    {
        public void AddRange(ToolBase[] _tools)
        {
            foreach (ToolBase tool in _tools)
            {
                this.Add(tool);
            }
        }

        protected override string GetKeyForItem(ToolBase _item)
        {
            return _item.Key;
        }
    }

    public abstract class ToolBase
    {
        private readonly SharedProps m_sharedProps = new SharedProps();

        protected ToolBase(string _key)
        {
            this.Key = _key;
        }

        public string Key { get; private set; }
        public string ForceApplyResources { get; set; }

        public SharedProps SharedProps
        {
            get { return m_sharedProps; }
        }
    }

    public class ButtonTool : ToolBase
    {
        public ButtonTool(string _key)
            : base(_key)
        {
        }
    }

    /// <summary>
    /// What a tool shows; the designers fill it through ApplyResources too.
    /// </summary>
    public class SharedProps
    {
        private readonly AppearancesSmall m_appearancesSmall = new AppearancesSmall();

        public SharedProps()
        {
            this.Enabled = true;
        }

        public string Caption { get; set; }
        public string ToolTipText { get; set; }
        public bool Enabled { get; set; }
        public ToolDisplayStyle DisplayStyle { get; set; }

        public AppearancesSmall AppearancesSmall
        {
            get { return m_appearancesSmall; }
        }
    }

    public class AppearancesSmall
    {
        public Appearance Appearance { get; set; }
    }

    public class ToolClickEventArgs : EventArgs
    {
        public ToolClickEventArgs(ToolBase _tool)
        {
            this.Tool = _tool;
        }

        public ToolBase Tool { get; private set; }
    }

    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);
}
