// Stand-in of the WinForms control suite for this project (not the vendor's code): the plain
// enums of Infragistics.Win that the designers set.
namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default, True, False }

    public enum Alpha { Default, Opaque, Transparent }

    public enum GradientStyle { Default, None, Vertical, Horizontal }

    public enum GradientAlignment { Default, Element }

    public enum HAlign { Default, Left, Center, Right }

    public enum VAlign { Default, Top, Middle, Bottom }

    public enum UIElementBorderStyle { Default, None, Solid, Dotted, RaisedSoft }

    public enum ShowInkButton { Default, WhenNeeded }

    public enum TextTrimming { Default, Word, EllipsisCharacter }

    public enum HeaderStyle { Default, XPThemed }

    public enum UIElementButtonStyle { Default, Button }

    public enum ButtonDisplayStyle { Default, Always }

    /// <summary>
    /// The phase of drawing an element that a control hands to its draw filter.
    /// </summary>
    public enum DrawPhase
    {
        /// <summary>Before the focus rectangle of the element is drawn.</summary>
        BeforeDrawFocus,
        /// <summary>After the element has been drawn.</summary>
        AfterDrawElement
    }
}

namespace Infragistics.Win.Layout
{
    public enum GridBagLayoutAllowSpanSizing { Default, None, Horizontal, AllowAll }
}

namespace Infragistics.Win.UltraWinScrollBar
{
    public class ScrollBarLook
    {
        public Infragistics.Win.Appearance Appearance { get; set; }
    }
}
