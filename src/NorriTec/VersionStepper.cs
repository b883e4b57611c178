/*
 * Draws a right-to-left row of numbered dots, one per version string, joined by connectors and
 * with a label and an optional sub-label under each. SetVersions rebuilds the node list from raw
 * strings, and SetNode updates one node's state, percentage and sub-label. Both re-post themselves
 * to the UI thread with BeginInvoke, so nodes is only touched there and OnPaint reads it without
 * locking. A change only invalidates the control, and OnPaint recomputes the whole layout from
 * Width and the node count on every paint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NorriTec
{
    /// <summary>
    /// The pipeline of updates: each node is a version (oldest first, on the right), its dot
    /// fills with a percentage while downloading and ticks when installed. A "Last_V" entry
    /// stands for the last changes and is drawn distinctly.
    ///
    /// With more than a handful of nodes smaller fonts are used and the sub-labels are left
    /// out, so the labels do not overlap.
    /// </summary>
    public class VersionStepper : Control
    {
        public enum NodeState { Pending, Active, Done, Error }

        private const int DotSize = 28;
        /// <summary>
        /// Nine or more nodes switch to compact drawing.
        /// </summary>
        private const int CompactAfter = 8;

        private class Node
        {
            public string Label;
            public bool IsLast;
            public NodeState State = NodeState.Pending;
            public int Percent = -1;   // -1 indeterminate, 0..100 known
            public string Sub;
        }

        private readonly List<Node> nodes = new List<Node>();
        private static readonly Color Last = Color.FromArgb(122, 79, 214);   // distinct: not a version
        private static readonly Color ActiveFill = Color.FromArgb(214, 224, 255);

        public VersionStepper()
        {
            // ResizeRedraw is set because the layout depends on Width; double buffering with all
            // painting in WM_PAINT avoids flicker on those frequent redraws.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.White;
        }

        public void SetVersions(string[] versions)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the call and returns, so the worker never waits on the UI
                // thread.
                BeginInvoke(new Action<string[]>(SetVersions), new object[] { versions });
                return;
            }
            nodes.Clear();
            // A null array gives an empty list, which OnPaint draws as the centred empty-state
            // message.
            foreach (string raw in versions ?? new string[0])
            {
                // For "Last_V2.4", the node gets IsLast, a fixed label and "2.4" as its sub-label.
                // An ordinary version becomes the label, with a fixed sub-label.
                bool last = raw.StartsWith("Last_V");
                string value = last ? raw.Substring("Last_V".Length) : raw;
                Node node = new Node();
                node.IsLast = last;
                node.Label = last ? "آخرین تغییرات" : value;
                node.Sub = last ? value : "در انتظار";
                nodes.Add(node);
            }
            Invalidate();
        }

        /// <summary>Thread-safe: the pipeline is driven from the download worker.</summary>
        public void SetNode(int index, NodeState state, int percent, string sub)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<int, NodeState, int, string>(SetNode), new object[] { index, state, percent, sub });
                return;
            }
            if (index < 0 || index >= nodes.Count) return;
            Node node = nodes[index];
            node.State = state;
            node.Percent = percent;
            // A null sub keeps the current sub-label, so a caller can change only the state and
            // percent.
            if (sub != null) node.Sub = sub;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            if (nodes.Count == 0)
            {
                TextRenderer.DrawText(g, "نسخه\u200Cای برای دریافت نیست", Font, ClientRectangle,
                    UiTheme.Neutral, TextFormatFlags.HorizontalCenter
                        | TextFormatFlags.RightToLeft | TextFormatFlags.VerticalCenter);
                return;
            }

            int count = nodes.Count;
            // Each node gets an equal cell: with Width 400 and 4 nodes, the cells are 100 wide.
            float cellWidth = (float)Width / count;
            int top = 4;
            float dotY = top + DotSize / 2f;
            bool compact = count > CompactAfter;

            for (int i = 1; i < count; i++)
            {
                float leftX = CenterX(i - 1, cellWidth);
                float rightX = CenterX(i, cellWidth);
                // The connector ending at node i takes the success colour as soon as that node
                // leaves Pending, so progress extends from the right.
                Color c = nodes[i].State == NodeState.Pending ? UiTheme.CardBorder : UiTheme.Success;
                // leftX belongs to node i - 1, which sits further right. The line therefore runs
                // from that dot's left edge to node i's right edge, staying between the dots.
                using (Pen connector = new Pen(c, 3f))
                    g.DrawLine(connector, leftX - DotSize / 2f, dotY, rightX + DotSize / 2f, dotY);
            }

            // Compact mode shrinks both fonts; otherwise the bold label keeps the control's own
            // size.
            using (Font small = new Font(Font.FontFamily, compact ? 7.5f : 8.25f, FontStyle.Regular))
            using (Font bold = new Font(Font.FontFamily, compact ? 8f : Font.Size, FontStyle.Bold))
            {
                for (int i = 0; i < count; i++)
                {
                    Node node = nodes[i];
                    float cx = CenterX(i, cellWidth);
                    RectangleF dot = new RectangleF(cx - DotSize / 2f, top, DotSize, DotSize);
                    Color stateColor = StateColor(node);
                    DrawDot(g, node, dot, stateColor, i + 1);

                    Rectangle labelRect = new Rectangle((int)(cx - cellWidth / 2f),
                        top + DotSize + 3, (int)cellWidth, bold.Height + 2);
                    // Pending version labels use the normal text colour, while the Last node and
                    // every started node take their state colour.
                    Color labelColor = node.State == NodeState.Pending && !node.IsLast
                        ? UiTheme.Text : stateColor;
                    TextRenderer.DrawText(g, compact && node.IsLast ? "آخرین" : node.Label, bold,
                        labelRect, labelColor, TextFormatFlags.EndEllipsis
                            | TextFormatFlags.HorizontalCenter | TextFormatFlags.RightToLeft);

                    // Sub-labels are drawn only outside compact mode, directly below the label.
                    if (!compact && !string.IsNullOrEmpty(node.Sub))
                    {
                        Rectangle subRect = new Rectangle(labelRect.X, labelRect.Bottom,
                            labelRect.Width, small.Height + 2);
                        TextRenderer.DrawText(g, node.Sub, small, subRect,
                            node.State == NodeState.Pending ? UiTheme.Neutral : stateColor,
                            TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter
                                | TextFormatFlags.RightToLeft);
                    }
                }
            }
        }

        /// <summary>RTL: node 0 is the oldest and sits on the right.</summary>
        private float CenterX(int index, float cellWidth)
        {
            // With Width 400 and cellWidth 100, index 0 is centred at 350 and index 3 at 50.
            return Width - (index + 0.5f) * cellWidth;
        }

        private static Color StateColor(Node node)
        {
            switch (node.State)
            {
                case NodeState.Done: return UiTheme.Success;
                case NodeState.Active: return UiTheme.Accent;
                case NodeState.Error: return UiTheme.Error;
                // A pending Last node keeps its own colour, so it stands apart from pending
                // versions before it starts.
                default: return node.IsLast ? Last : UiTheme.Neutral;
            }
        }

        private void DrawDot(Graphics g, Node node, RectangleF dot, Color main, int number)
        {
            // Inset one pixel: the pen is centred on the path, and without this the antialiased
            // stroke of the outline spills past the dot's own bounds.
            RectangleF ring = new RectangleF(dot.X + 1, dot.Y + 1, dot.Width - 2, dot.Height - 2);

            bool hollow = node.State == NodeState.Pending;
            // Pending and Active dots are filled white. Done and Error dots are filled with their
            // state colour, under a white symbol.
            bool solidFill = node.State == NodeState.Done || node.State == NodeState.Error;
            using (SolidBrush fill = new SolidBrush(solidFill ? main : Color.White))
                g.FillEllipse(fill, ring);

            // Progress fills clockwise from the top: 25 percent sweeps 90 degrees, and values over
            // 100 are capped at a full circle. A percent of 0 or the indeterminate -1 draws no
            // pie.
            if (node.State == NodeState.Active && node.Percent > 0)
            {
                using (SolidBrush soft = new SolidBrush(ActiveFill))
                    g.FillPie(soft, ring.X, ring.Y, ring.Width, ring.Height,
                        -90f, Math.Min(100, node.Percent) * 3.6f);
            }

            // Pending version dots get the faint border colour, while a pending Last node is
            // outlined in its own colour.
            using (Pen border = new Pen(hollow && !node.IsLast ? UiTheme.CardBorder : main, 2f))
            {
                // The outline stays dashed until the Last node is Done or in Error.
                if (node.IsLast && !solidFill)
                    border.DashStyle = DashStyle.Dash;   // the distinct one: not a version
                g.DrawEllipse(border, ring);
            }

            string symbol;
            Color symbolColor;
            switch (node.State)
            {
                case NodeState.Done:
                    symbol = "✓";     // white tick on the coloured fill
                    symbolColor = Color.White;
                    break;
                case NodeState.Error:
                    symbol = "!";
                    symbolColor = Color.White;
                    break;
                case NodeState.Active:
                    // An Active dot shows its percentage, or an ellipsis while the percent is
                    // indeterminate. The default case, Pending, shows the node's 1-based position.
                    symbol = node.Percent >= 0 ? node.Percent.ToString() : "…";
                    symbolColor = main;
                    break;
                default:
                    symbol = number.ToString();
                    symbolColor = main;
                    break;
            }

            // The three digits of 100 are drawn at 7 points instead of 8.25.
            float symbolSize = node.State == NodeState.Active && node.Percent >= 100 ? 7f : 8.25f;
            // Done switches to a symbol font for the tick; every other symbol uses the control's
            // own font family.
            using (Font numberFont = new Font(node.State == NodeState.Done ? "Segoe UI Symbol" : Font.FontFamily.Name,
                symbolSize, FontStyle.Bold))
            {
                // NoPadding drops the default text margins, which would shift the symbol inside
                // the small dot.
                TextRenderer.DrawText(g, symbol, numberFont, Rectangle.Round(dot), symbolColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            }
        }
    }
}
