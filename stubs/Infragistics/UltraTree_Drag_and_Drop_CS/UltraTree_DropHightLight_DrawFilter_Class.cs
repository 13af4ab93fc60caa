// Stand-in of the drag-and-drop draw filter that comes with the control suite's samples, written
// for this project from its callers (not the sample's code). During a drag over a tree it keeps the
// node under the mouse and where the drop would go (on the node, above or below it), draws that on
// the tree and asks the tree to repaint when it changes.
using System;
using System.Drawing;
using Infragistics.Win;
using Infragistics.Win.UltraWinTree;

namespace UltraTree_Drag_and_Drop_CS
{
    [Flags]
    public enum DropLinePositionEnum
    {
        None = 0,
        OnNode = 1,
        AboveNode = 2,
        BelowNode = 4,
        All = OnNode | AboveNode | BelowNode
    }

    public class UltraTree_DropHightLight_DrawFilter_Class : IUIElementDrawFilter
    {
        public delegate void QueryStateAllowedForNodeEventHandler(object sender, QueryStateAllowedForNodeEventArgs e);

        /// <summary>
        /// Asks which drop positions a node takes; all of them unless a handler narrows it.
        /// </summary>
        public class QueryStateAllowedForNodeEventArgs : EventArgs
        {
            public QueryStateAllowedForNodeEventArgs(UltraTreeNode _node)
            {
                this.Node = _node;
                this.StatesAllowed = DropLinePositionEnum.All;
            }

            public UltraTreeNode Node { get; private set; }
            public DropLinePositionEnum StatesAllowed { get; set; }
        }

        /// <summary>
        /// Raised when the highlight changes: the tree is to be repainted.
        /// </summary>
        public event EventHandler Invalidate;
        public event QueryStateAllowedForNodeEventHandler QueryStateAllowedForNode;

        public UltraTreeNode DropHightLightNode { get; private set; }
        public DropLinePositionEnum DropLinePosition { get; private set; }

        public void ClearDropHighlight()
        {
            this.SetHighlight(null, DropLinePositionEnum.None);
        }

        /// <summary>
        /// Highlights the node under a point (tree client coordinates): the upper quarter of its
        /// row means above it, the lower quarter below it, the rest on it, as far as allowed.
        /// </summary>
        public void SetDropHighlightNode(UltraTreeNode _node, Point _point)
        {
            QueryStateAllowedForNodeEventArgs args = new QueryStateAllowedForNodeEventArgs(_node);
            if (this.QueryStateAllowedForNode != null)
            {
                this.QueryStateAllowedForNode(this, args);
            }

            Rectangle bounds = _node.Bounds;
            DropLinePositionEnum position = _point.Y < bounds.Top + bounds.Height / 4 ? DropLinePositionEnum.AboveNode
                : _point.Y >= bounds.Bottom - bounds.Height / 4 ? DropLinePositionEnum.BelowNode : DropLinePositionEnum.OnNode;
            if ((args.StatesAllowed & position) == 0)
            {
                if ((args.StatesAllowed & DropLinePositionEnum.OnNode) != 0)
                {
                    position = DropLinePositionEnum.OnNode;
                }
                else if ((args.StatesAllowed & DropLinePositionEnum.AboveNode) != 0 && _point.Y < bounds.Top + bounds.Height / 2)
                {
                    position = DropLinePositionEnum.AboveNode;
                }
                else
                {
                    position = args.StatesAllowed & DropLinePositionEnum.BelowNode;
                }
            }
            this.SetHighlight(position == DropLinePositionEnum.None ? null : _node, position);
        }

        public bool DrawElement(DrawPhase _drawPhase, UIElementDrawParams _drawParams)
        {
            if (_drawPhase != DrawPhase.AfterDrawElement || this.DropHightLightNode == null
                || _drawParams.Element.GetContext(typeof(UltraTreeNode)) != this.DropHightLightNode)
            {
                return false;
            }

            Rectangle bounds = _drawParams.ElementRect;
            Graphics graphics = _drawParams.Graphics;
            if (this.DropLinePosition == DropLinePositionEnum.OnNode)
            {
                using (Brush brush = new SolidBrush(Color.FromArgb(80, SystemColors.Highlight)))
                {
                    graphics.FillRectangle(brush, bounds);
                }
                graphics.DrawRectangle(SystemPens.Highlight, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            }
            else
            {
                int y = this.DropLinePosition == DropLinePositionEnum.AboveNode ? bounds.Top : bounds.Bottom - 1;
                using (Pen pen = new Pen(SystemColors.ControlText, 2))
                {
                    graphics.DrawLine(pen, bounds.Left, y, bounds.Right, y);
                }
            }
            return false;
        }

        private void SetHighlight(UltraTreeNode _node, DropLinePositionEnum _position)
        {
            if (_node != this.DropHightLightNode || _position != this.DropLinePosition)
            {
                this.DropHightLightNode = _node;
                this.DropLinePosition = _position;
                if (this.Invalidate != null)
                {
                    this.Invalidate(this, EventArgs.Empty);
                }
            }
        }
    }
}
