// Stand-in of the WinForms control suite for this project (not the vendor's code): the group box,
// a WinForms GroupBox that draws no frame when its BorderStyle is None.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    public enum GroupBoxBorderStyle { Default, None }

    public class UltraGroupBox : GroupBox, ISupportInitialize
    {
        private GroupBoxBorderStyle m_borderStyle;

        public Appearance Appearance { get; set; }
        public UIElementBorderStyle HeaderBorderStyle { get; set; }

        public GroupBoxBorderStyle BorderStyle
        {
            get { return m_borderStyle; }
            set
            {
                m_borderStyle = value;
                this.PerformLayout();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Without a frame the children take the whole client area.
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get { return m_borderStyle == GroupBoxBorderStyle.None ? this.ClientRectangle : base.DisplayRectangle; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (m_borderStyle != GroupBoxBorderStyle.None)
            {
                base.OnPaint(e);
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
