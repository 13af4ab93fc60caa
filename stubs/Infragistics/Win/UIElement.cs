// Stand-in of the WinForms control suite for this project (not the vendor's code): the element of
// a control under a point, with the objects (node, row, cell) it shows, and the draw filter that a
// control asks while drawing its elements.
using System;
using System.Drawing;

namespace Infragistics.Win
{
    public class UIElement
    {
        private readonly object[] m_contexts;
        private readonly Func<Point, UIElement> m_hitTest;

        internal UIElement(params object[] _contexts)
        {
            m_contexts = _contexts;
        }

        internal UIElement(Func<Point, UIElement> _hitTest)
        {
            m_contexts = new object[0];
            m_hitTest = _hitTest;
        }

        /// <summary>
        /// The element at a point in the control's client coordinates.
        /// </summary>
        public UIElement ElementFromPoint(Point _point)
        {
            return m_hitTest != null ? m_hitTest(_point) : this;
        }

        /// <summary>
        /// The object of the given type that the element shows, or null.
        /// </summary>
        public object GetContext(Type _type)
        {
            foreach (object context in m_contexts)
            {
                if (_type.IsInstanceOfType(context))
                {
                    return context;
                }
            }
            return null;
        }

        public object GetContext(Type _type, bool _resolveAncestors)
        {
            return this.GetContext(_type);
        }
    }

    public class UIElementEventArgs : EventArgs
    {
        public UIElementEventArgs(UIElement _element)
        {
            this.Element = _element;
        }

        public UIElement Element { get; private set; }
    }

    public delegate void UIElementEventHandler(object sender, UIElementEventArgs e);

    /// <summary>
    /// What a draw filter gets: where the element is drawn and which element it is.
    /// </summary>
    public class UIElementDrawParams
    {
        internal UIElementDrawParams(Graphics _graphics, Rectangle _elementRect, UIElement _element)
        {
            this.Graphics = _graphics;
            this.ElementRect = _elementRect;
            this.Element = _element;
        }

        public Graphics Graphics { get; private set; }
        public Rectangle ElementRect { get; private set; }
        public UIElement Element { get; private set; }
    }

    /// <summary>
    /// Set on a control's DrawFilter: the control calls it for each phase of drawing an element.
    /// </summary>
    public interface IUIElementDrawFilter
    {
        /// <summary>
        /// Returns true when the filter has done that phase itself, so the control skips its own
        /// drawing of it (for BeforeDrawFocus: the focus rectangle is not drawn).
        /// </summary>
        bool DrawElement(DrawPhase _drawPhase, UIElementDrawParams _drawParams);
    }
}
