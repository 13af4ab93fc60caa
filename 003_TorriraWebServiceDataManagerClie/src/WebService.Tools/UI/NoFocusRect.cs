using Infragistics.Win;

namespace Torrira.WebService.Tools.UI
{
    /// <summary>
    /// Draw filter of the grids: no focus rectangle is drawn around the active cell.
    /// </summary>
    public class NoFocusRect : IUIElementDrawFilter
    {
        public bool DrawElement(DrawPhase _drawPhase, UIElementDrawParams _drawParams)
        {
            return _drawPhase == DrawPhase.BeforeDrawFocus;
        }
    }
}
