// Stand-in of the WinForms control suite for this project (not the vendor's code): the status bar,
// a WinForms StatusStrip that shows each panel as a status label.
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinStatusBar
{
    public enum ViewStyle { Default, Office2007 }

    public enum PanelSizingMode { Default, Fixed, Spring }

    public struct UIElementMargins
    {
        public UIElementMargins(int _left, int _top, int _right, int _bottom)
        {
            this.Left = _left;
            this.Top = _top;
            this.Right = _right;
            this.Bottom = _bottom;
        }

        public int Left, Top, Right, Bottom;
    }

    public class UltraStatusBar : StatusStrip
    {
        private readonly StatusPanelsCollection m_panels;
        private UIElementMargins m_padding;

        public UltraStatusBar()
        {
            m_panels = new StatusPanelsCollection(this);
            this.SizingGrip = false;
        }

        public Appearance Appearance { get; set; }
        public Appearance PanelAppearance { get; set; }
        public DefaultableBoolean UseFlatMode { get; set; }
        public ViewStyle ViewStyle { get; set; }

        public StatusPanelsCollection Panels
        {
            get { return m_panels; }
        }

        public new UIElementMargins Padding
        {
            get { return m_padding; }
            set
            {
                m_padding = value;
                base.Padding = new Padding(value.Left, value.Top, value.Right, value.Bottom);
            }
        }
    }

    /// <summary>
    /// The panels by index or by Key.
    /// </summary>
    public class StatusPanelsCollection : KeyedCollection<string, UltraStatusPanel>
    {
        private readonly UltraStatusBar m_bar;

        internal StatusPanelsCollection(UltraStatusBar _bar)
        {
            m_bar = _bar;
        }

        public void AddRange(UltraStatusPanel[] _panels)
        {
            foreach (UltraStatusPanel panel in _panels)
            {
                this.Add(panel);
            }
        }

        protected override string GetKeyForItem(UltraStatusPanel _item)
        {
            return _item.Key;
        }

        protected override void InsertItem(int _index, UltraStatusPanel _item)
        {
            base.InsertItem(_index, _item);
            m_bar.Items.Insert(_index, _item.Label);
        }
    }

    public class UltraStatusPanel
    {
        internal readonly ToolStripStatusLabel Label = new ToolStripStatusLabel();
        private string m_key;

        public UltraStatusPanel()
        {
            this.Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        }

        public Appearance Appearance { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }

        /// <summary>
        /// Set before the panel is added to a bar (the bar indexes panels by it).
        /// </summary>
        public string Key
        {
            get { return m_key; }
            set { m_key = value; this.Label.Name = value; }
        }

        public string Text
        {
            get { return this.Label.Text; }
            set { this.Label.Text = value; }
        }

        public int Width
        {
            get { return this.Label.Width; }
            set
            {
                this.Label.AutoSize = false;
                this.Label.Width = value;
            }
        }

        public PanelSizingMode SizingMode
        {
            get { return this.Label.Spring ? PanelSizingMode.Spring : PanelSizingMode.Default; }
            set { this.Label.Spring = value == PanelSizingMode.Spring; }
        }
    }
}
