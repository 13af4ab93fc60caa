// Stand-in of the WinForms control suite for this project (not the vendor's code): the toolbars
// manager. At EndInit it shows each toolbar as a WinForms ToolStrip in the dock area of its docked
// position (inside DockWithinContainer) and raises ToolClick with the clicked tool.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
    public class UltraToolbarsManager : Component, ISupportInitialize
    {
        private readonly UltraToolbarsCollection m_toolbars = new UltraToolbarsCollection();
        private readonly ToolsCollection m_tools = new ToolsCollection();
        private readonly ToolbarSettings m_toolbarSettings = new ToolbarSettings();
        private bool m_enabled = true;

        public UltraToolbarsManager(IContainer _container)
        {
            _container.Add(this);
        }

        public event ToolClickEventHandler ToolClick;

        public int DesignerFlags { get; set; }
        public Control DockWithinContainer { get; set; }
        public bool LockToolbars { get; set; }
        public MenuAnimationStyle MenuAnimationStyle { get; set; }
        public int ShowFullMenusDelay { get; set; }
        public ToolbarStyle Style { get; set; }

        public UltraToolbarsCollection Toolbars
        {
            get { return m_toolbars; }
        }

        /// <summary>
        /// The tools of the manager; a toolbar's tool takes the caption, image and enabled state
        /// of the manager's tool with the same key where it has none of its own.
        /// </summary>
        public ToolsCollection Tools
        {
            get { return m_tools; }
        }

        public ToolbarSettings ToolbarSettings
        {
            get { return m_toolbarSettings; }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set
            {
                m_enabled = value;
                foreach (UltraToolbar toolbar in m_toolbars)
                {
                    if (toolbar.Strip != null)
                    {
                        toolbar.Strip.Enabled = value;
                    }
                }
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            if (this.DockWithinContainer == null)
            {
                return;
            }

            foreach (Control control in this.DockWithinContainer.Controls)
            {
                UltraToolbarsDockArea area = control as UltraToolbarsDockArea;
                if (area != null && area.ToolbarsManager == this)
                {
                    area.Size = Size.Empty;
                }
            }

            foreach (UltraToolbar toolbar in m_toolbars)
            {
                toolbar.Strip = this.CreateStrip(toolbar);
                Control host = this.DockWithinContainer;
                foreach (Control control in this.DockWithinContainer.Controls)
                {
                    UltraToolbarsDockArea area = control as UltraToolbarsDockArea;
                    if (area != null && area.ToolbarsManager == this && area.DockedPosition == toolbar.DockedPosition)
                    {
                        host = area;
                    }
                }
                host.Controls.Add(toolbar.Strip);
                if (host is UltraToolbarsDockArea)
                {
                    host.Size = toolbar.Strip.PreferredSize;
                }
            }
        }

        private ToolStrip CreateStrip(UltraToolbar _toolbar)
        {
            ToolStrip strip = new ToolStrip();
            strip.Dock = UltraToolbarsDockArea.DockOf(_toolbar.DockedPosition);
            strip.GripStyle = ToolStripGripStyle.Hidden;
            strip.Enabled = m_enabled;
            foreach (ToolBase tool in _toolbar.NonInheritedTools)
            {
                ToolBase shared = m_tools.Contains(tool.Key) ? m_tools[tool.Key] : tool;
                ToolBase clicked = tool;
                ToolStripButton button = new ToolStripButton();
                button.Name = tool.Key;
                button.Text = tool.SharedProps.Caption ?? shared.SharedProps.Caption ?? tool.Key;
                button.ToolTipText = tool.SharedProps.ToolTipText ?? shared.SharedProps.ToolTipText;
                button.Image = ImageOf(tool) ?? ImageOf(shared);
                button.Enabled = tool.SharedProps.Enabled && shared.SharedProps.Enabled;
                button.Click += (sender, e) =>
                {
                    if (this.ToolClick != null)
                    {
                        this.ToolClick(this, new ToolClickEventArgs(clicked));
                    }
                };
                strip.Items.Add(button);
            }
            return strip;
        }

        private static Image ImageOf(ToolBase _tool)
        {
            Appearance appearance = _tool.SharedProps.AppearancesSmall.Appearance;
            return appearance != null ? appearance.Image as Image : null;
        }
    }

    /// <summary>
    /// The area along one side of DockWithinContainer that holds the toolbars docked there.
    /// </summary>
    public class UltraToolbarsDockArea : Control
    {
        private DockedPosition m_dockedPosition;

        public UltraToolbarsManager ToolbarsManager { get; set; }

        public DockedPosition DockedPosition
        {
            get { return m_dockedPosition; }
            set
            {
                m_dockedPosition = value;
                this.Dock = DockOf(value);
            }
        }

        internal static DockStyle DockOf(DockedPosition _position)
        {
            switch (_position)
            {
                case DockedPosition.Left:
                    return DockStyle.Left;
                case DockedPosition.Right:
                    return DockStyle.Right;
                case DockedPosition.Bottom:
                    return DockStyle.Bottom;
                default:
                    return DockStyle.Top;
            }
        }
    }
}
