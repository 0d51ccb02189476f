/*
 * Turns a laid-out Graph into a WPF Canvas by copying layout geometry into plain data objects and
 * rendering them through the string templates in TemplateGroup. CanvasData builds one NodeData
 * subclass per node and one EdgeData per edge, flipping Y values against the graph height so the
 * layout's upward Y axis matches the Canvas's downward one. Its Canvas getter hands itself to the
 * "canvas" template, whose property lookups (Nodes, Polygon, EndArrow and so on) read these
 * objects, and parses the resulting XAML text. Each node's glNode and each edge's glEdge must
 * already hold layout results when the constructor runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;

namespace Callalin.WPFGraph
{
    /// <summary>
    /// Size shared by nodes, shapes and the canvas; the templates write these values straight into
    /// Width and Height attributes.
    /// </summary>
    internal class GraphicsData
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }

    internal class ShapeData : GraphicsData
    {
        public double StrokeThickness { get; set; }
        public Brush Stroke { get; set; }

        /// <summary>
        /// Default outline is a 1-unit black stroke; the ellipse and point subclasses halve the
        /// thickness to 0.5.
        /// </summary>
        public ShapeData()
        {
            StrokeThickness = 1;
            Stroke = Brushes.Black;
        }
    }

    internal class CanvasData : GraphicsData
    {
        public List<NodeData> Nodes { get; set; }
        public List<EdgeData> Edges { get; set; }

        public CanvasData(Graph g, double width, double height)
        {
            Nodes = new List<NodeData>();
            Edges = new List<EdgeData>();
            this.Width = width;
            this.Height = height;
            foreach (Node node in g.Nodes)
            {
                // Shape picks the subclass, and so which of the template's Ellipse, Point or
                // Polygon blocks is filled; every other ShapeType is drawn as a polygon from the
                // layout's vertices.
                if (node.Shape == ShapeType.Ellipse)
                    Nodes.Add(new EllipticalNodeData(node, width, height));
                else if (node.Shape == ShapeType.Point)
                    Nodes.Add(new PunctualNodeData(node, width, height));
                else
                    Nodes.Add(new PolygonalNodeData(node, width, height));
            }
            foreach (Edge edge in g.Edges)
                Edges.Add(new EdgeData(edge, width, height));
        }

        /// <summary>
        /// Each read builds a fresh template instance and parses the XAML again, so it returns a
        /// new Canvas every time.
        /// </summary>
        public Canvas Canvas
        {
            get
            {
                var st = TemplateGroup.GetTemplate("canvas");
                st.SetAttribute("canvas", this);

                return XamlReader.Load(new XmlTextReader(new StringReader(st.ToString()))) as Canvas;
            }
        }
    }

    internal abstract class NodeData : GraphicsData
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public FontFamily FontFamily { get; set; }
        public Brush Foreground { get; set; }
        public string ToolTip { get; set; }

        public NodeData(Node node, double graphWidth, double graphHeight)
        {
            ToolTip = null;
            Name = node.NameInUI;
            Label = node.LabelInUI;
            Width = node.glNode.Dimensions.Width;
            Height = node.glNode.Dimensions.Height;
            // Layout positions are node centers with Y pointing up, converted here to a top-left
            // corner: center (100,40), size 60x20 and graph height 200 give Left 70 and Top 150.
            Left = node.glNode.Position.X - Width / 2;
            Top = graphHeight - node.glNode.Position.Y - Height / 2;
            FontFamily = node.FontFamily;
            Foreground = node.Foreground;
            // The tooltip is serialized to XAML text so the node template can paste it inside
            // Grid.ToolTip; with a null tooltip the property stays null and the template skips
            // that block.
            if (node.ToolTip != null)
            {
                var sb = new StringBuilder();
                XamlWriter.Save(node.ToolTip, new XmlTextWriter(new StringWriter(sb)));
                ToolTip = sb.ToString();
            }
            else
                ToolTip = null;
        }
    }

    internal class EllipticalNodeData : NodeData
    {
        public EllipseData Ellipse { get; set; }

        public EllipticalNodeData(Node node, double graphWidth, double graphHeight)
            : base(node, graphWidth, graphHeight)
        {
            Ellipse = new EllipseData();
        }
    }

    internal class PunctualNodeData : NodeData
    {
        public PointData Point { get; set; }

        public PunctualNodeData(Node node, double graphWidth, double graphHeight)
            : base(node, graphWidth, graphHeight)
        {
            Point = new PointData();
        }
    }

    internal class PolygonalNodeData : NodeData
    {
        public PolygonData Polygon { get; set; }

        public PolygonalNodeData(Node node, double graphWidth, double graphHeight)
            : base(node, graphWidth, graphHeight)
        {
            Polygon = new PolygonData();
            var p = new List<Point>();
            // Vertices come relative to the node center with Y up; adding half the size and
            // negating Y makes them relative to the Grid's top-left. On a 60x20 node, vertex
            // (-30,10) becomes (0,0).
            for (int i = 0; i < node.glNode.Sides; i++)
                p.Add(new Point(node.glNode[i].X + Width / 2, Height / 2 - node.glNode[i].Y));
            Polygon.Points = p;
        }
    }

    internal class EllipseData : ShapeData
    {
        public EllipseData()
            : base()
        {
            StrokeThickness /= 2;
        }
    }

    internal class PointData : ShapeData
    {
        public PointData()
            : base()
        {
            StrokeThickness /= 2;
        }
    }

    internal class PolygonData : ShapeData
    {
        public List<Point> Points;
    }

    internal class EdgeData
    {
        public Point StartPoint { get; set; }

        public Point EndArrowPos { get; set; }

        public List<Point> Points { get; set; }

        public bool ShowArrowHead { get; set; }

        public bool HasEndArrow { get; set; }

        /// <summary>
        /// Built on each read: the arrow's base sits on the last Bezier point and its tip at
        /// EndArrowPos, filled black with no border. Returning null makes the template's
        /// $if(edge.EndArrow)$ skip the arrow.
        /// </summary>
        public ArrowData EndArrow
        {
            get
            {
                if (HasEndArrow)
                    return new ArrowData(Points[Points.Count - 1], EndArrowPos, Brushes.Black, null);
                return null;
            }
        }

        public EdgeData(Edge edge, double graphWidth, double graphHeight)
        {
            this.Points = new List<Point>();
            this.ShowArrowHead = edge.ShowArrowHead;
            this.HasEndArrow = edge.HasEndArrow;
            // The first Bezier point becomes the figure's start point and the remaining Size-1
            // points feed one PolyBezierSegment, which reads them as control, control, end
            // triples.
            this.EndArrowPos = new Point(edge.glEdge.BezierInfo.EndArrowPos.X, graphHeight - edge.glEdge.BezierInfo.EndArrowPos.Y);
            this.StartPoint = new Point(edge.glEdge.BezierInfo.Points[0].X, graphHeight - edge.glEdge.BezierInfo.Points[0].Y);
            for (int i = 1; i < edge.glEdge.BezierInfo.Size; i++)
            {
                Points.Add(new Point(edge.glEdge.BezierInfo.Points[i].X, graphHeight - edge.glEdge.BezierInfo.Points[i].Y));
            }
        }
    }

    internal class ArrowData
    {
        public Point Position { get; set; }
        public Point TipPosition { get; set; }
        public List<Point> Vertices { get; set; }
        public Brush Fill { get; set; }
        public Brush Border { get; set; }

        /// <summary>
        /// Builds a triangle: the tip, then two base corners 3 units either side of Position, found
        /// by turning the unit direction vector through -90 and +90 degrees. For Position (0,0) and
        /// tip (0,10) the scaled direction is (0,3) and the vertices are (0,10), (3,0) and (-3,0),
        /// a base 6 wide.
        /// </summary>
        public ArrowData(Point position, Point tipPosition, Brush fill, Brush border)
        {
            Position = position;
            TipPosition = tipPosition;
            Fill = fill;
            Border = border;

            Vertices = new List<Point>();
            Vertices.Add(TipPosition);

            var v = TipPosition - Position;
            v.Normalize();
            v *= 3;

            var m = new Matrix();
            m.Rotate(-90);
            Vertices.Add(Position + v * m);

            m = new Matrix();
            m.Rotate(+90);
            Vertices.Add(Position + v * m);
        }
    }
}
