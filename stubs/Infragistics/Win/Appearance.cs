// Stand-in of the WinForms control suite for this project (not the vendor's code): the appearance
// object that the designers fill. It is plain data; the controls read only Image from it.
using System.Drawing;

namespace Infragistics.Win
{
    public class Appearance
    {
        private readonly FontData m_fontData = new FontData();

        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color BorderColor { get; set; }
        public Color ForeColor { get; set; }
        public GradientStyle BackGradientStyle { get; set; }
        public GradientAlignment BackGradientAlignment { get; set; }
        public Alpha ThemedElementAlpha { get; set; }
        public Alpha BorderAlpha { get; set; }
        public HAlign ImageHAlign { get; set; }
        public VAlign ImageVAlign { get; set; }
        public TextTrimming TextTrimming { get; set; }
        public string ForceApplyResources { get; set; }

        /// <summary>
        /// An Image, or the index (int) or key (string) of an image in the control's image list.
        /// </summary>
        public object Image { get; set; }

        /// <summary>
        /// The font settings; the designers pass it to ApplyResources.
        /// </summary>
        public FontData FontData
        {
            get { return m_fontData; }
        }
    }

    public class FontData
    {
        public string Name { get; set; }
        public float SizeInPoints { get; set; }
        public DefaultableBoolean Bold { get; set; }
        public DefaultableBoolean Italic { get; set; }
        public DefaultableBoolean Underline { get; set; }
        public DefaultableBoolean Strikeout { get; set; }
    }
}
