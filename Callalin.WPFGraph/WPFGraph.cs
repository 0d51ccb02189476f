/*
 * Offers a WPF-facing graph builder on top of the Callalin.GraphLayout engine. Graph derives from
 * the layout graph; AddNode and AddEdge register each wrapper Node or Edge with the base graph,
 * keep the returned layout object in glNode or glEdge, and append the wrapper to the Nodes or
 * Edges collection. Node names are kept unique, so adding an existing name returns the instance
 * already registered. Layout runs the chosen engine, after which CanvasData reads the results
 * through glNode and glEdge and renders XAML from the templates parsed once in TemplateGroup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Antlr.StringTemplate;
using Antlr.StringTemplate.Language;

namespace Callalin.WPFGraph
{
	/// <summary>
	/// Values are cast to the layout library's ShapeType by number in AddNode, so their order
	/// carries meaning; CanvasData treats Ellipse and Point specially and draws all others as
	/// polygons.
	/// </summary>
	public enum ShapeType
	{
		Diamond,
		Ellipse,
		Hexagon,
		House,
		InvertedHouse,
		InvertedTrapezium,
		InvertedTriangle,
		Octagon,
		Parallelogram,
		Pentagon,
		Point,
		Rectangle,
		Septagon,
		Trapezium,
		Triangle
	}

    public class Node
    {
        public object Tag { get; set; }

        /// <summary>
        /// Serialized to XAML by NodeData and shown on the node's Grid; null means no tooltip.
        /// </summary>
        public ToolTip ToolTip { get; set; }

        public string Name { get; internal set; }

        string lbl;
        /// <summary>
        /// Setting Label also recomputes the escaped LabelInUI used in the XAML; only the raw value
        /// reaches the layout node in AddNode.
        /// </summary>
        public string Label
        {
            get
            {
                return lbl;
            }
            set
            {
                lbl = value;
                LabelInUI = MakeLabel(lbl);
            }
        }
         
        internal string NameInUI { get; set; }

        internal string LabelInUI { get; set; }
		
		public ShapeType Shape { get; set; }

        public FontFamily FontFamily { get; set; }
        
        public System.Windows.Media.Brush Foreground { get; set; }
		
		/// <summary>
		/// Layout-side counterpart, set by Graph.AddNode; NodeData reads its size, position and
		/// polygon vertices after Layout, so a Node never registered with a graph has none.
		/// </summary>
		internal Callalin.GraphLayout.Node glNode;

        public Node(object Name) : this(Name.ToString(), Name.ToString(), ShapeType.Ellipse) { }
        public Node(object Name, string Label) : this(Name.ToString(), Label, ShapeType.Ellipse) { }
        public Node(object Name, object Label) : this(Name.ToString(), Label.ToString(), ShapeType.Ellipse) { }
        public Node(object Name, ShapeType Shape) : this(Name.ToString(), Name.ToString(), Shape) { }
        public Node(object Name, object Label, ShapeType Shape) : this(Name.ToString(), Label.ToString(), Shape) { }
        public Node(string Name) : this(Name, Name, ShapeType.Ellipse) { }
        public Node(string Name, string Label) : this(Name, Label, ShapeType.Ellipse) { }
        public Node(string Name, object Label) : this(Name, Label.ToString(), ShapeType.Ellipse) { }
        public Node(string Name, ShapeType Shape) : this(Name, Name, Shape) { }
        public Node(string Name, object Label, ShapeType Shape) : this(Name, Label.ToString(), Shape) { }

        /// <summary>
        /// All other constructors funnel here, turning objects into strings with ToString and
        /// defaulting the shape to Ellipse.
        /// </summary>
        public Node(string Name, string Label, ShapeType Shape)
        {
            // Prefixes Node_ and replaces each character outside \w, so "my node-1" becomes
            // "Node_my_node_1"; names that differ only in such characters map to the same UI name.
            Func<string, string> UIString = (s) =>
            {
                return "Node_" + Regex.Replace(s, @"[^\w]", "_");
            };
            this.Name = Name;
            this.Label = Label;
            this.Shape = Shape;
            NameInUI = UIString(Name);
            LabelInUI = MakeLabel(Label);
            FontFamily = new FontFamily("Arial");
            Foreground = System.Windows.Media.Brushes.Black;
        }

        /// <summary>
        /// Escapes the label for use as XAML element text. The ampersand is replaced first; doing
        /// it later would turn the &amp; of the entities inserted by the following steps into
        /// &amp;amp;.
        /// </summary>
        private string MakeLabel(string s)
        {
            // &amp; 	XML ampersand ('&')
            s = Regex.Replace(s, @"[&]", "&amp;");
            // &quot; 	XML double quote ('"')
            s = Regex.Replace(s, @"[""]", "&#" + Convert.ToInt32('"') + ";");  //&quot will be invalid inside Property values in XAML
            // &apos; 	XML apostrophe or single quote (''')
            s = Regex.Replace(s, @"[']", "&#" + Convert.ToInt32('\'') + ";");
            // &lt; 	XML less-than ('<')
            s = Regex.Replace(s, @"[<]", "&#" + Convert.ToInt32('<') + ";");
            // &gt; 	XML greater-than ('>')
            s = Regex.Replace(s, @"[>]", "&#" + Convert.ToInt32('>') + ";");
            // for multiline texts use "Label = 'One\nTwo'"
            s = Regex.Replace(s, @"[\n]", "<LineBreak />");
            return s;
        }
	}

    /// <summary>
    /// Callers can only enumerate and look up: Add is internal, so only Graph fills it, in
    /// insertion order.
    /// </summary>
    public class Nodes : IEnumerable<Node>
    {
        private List<Node> l = new List<Node>();
        public IEnumerator<Node> GetEnumerator()
        {
            return l.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return l.GetEnumerator();
        }

        internal void Add(Node Node)
        {
            l.Add(Node);
        }

        /// <summary>
        /// Linear search by Name returning the first match, or null when none; Graph.AddNode relies
        /// on that null to detect a new name.
        /// </summary>
        public Node this[string Name]
        {
            get
            {
                IEnumerable<Node> e = l.Where(n => n.Name == Name);
                if (e.Count() > 0) return e.First();
                return null;
            }
        }
    }

    /// <summary>
    /// Holds the template group parsed once when the class is first used; every XAML fragment is
    /// produced from these templates.
    /// </summary>
    internal static class TemplateGroup
    {
        static StringTemplateGroup stg;
        static string stgContent;

        static TemplateGroup()
        {
            // Templates use $...$ delimiters with single-quoted attributes. canvas renders all
            // nodes and then all edges; edges get Canvas.ZIndex -2 so they draw beneath nodes, and
            // the node Grid's Transparent background makes its whole box hit-testable, so the
            // tooltip shows anywhere over it.
            stgContent = @"
                        
group templates;

arrow(arrow) ::= <<
    <Polygon    $if(arrow.Fill)$Fill='$arrow.Fill$'$endif$
                $if(arrow.Border)$Stroke='$arrow.Border$'$endif$>
	    <Polygon.Points>
            $arrow.Vertices:{ v | $xaml_point(v)$}$
	    </Polygon.Points>
    </Polygon>
>>

canvas(canvas) ::= <<
	<Canvas $namespaces()$
        Width='$canvas.Width$' Height='$canvas.Height$'
    >
        <Canvas.Resources>
            <Style TargetType='TextBlock'>
                <Setter Property='HorizontalAlignment' Value='Center' />
                <Setter Property='VerticalAlignment' Value='Center' />
                <Setter Property='TextTrimming' Value='WordEllipsis' />
                <Setter Property='Margin' Value='2,0,2,0' />
            </Style>
        </Canvas.Resources>
        $canvas.Nodes:{ n | $node(n)$}$
        $canvas.Edges:{ e | $edge(e)$}$
    </Canvas>

>>

edge(edge) ::= <<
    <Path Stroke='Gray' Canvas.ZIndex='-2'>
	    <Path.Data>
		    <PathGeometry>
			    <PathGeometry.Figures>
				    <PathFigure>
					    $path_start_point(edge.StartPoint)$
						$xaml_bezier_segment(edge.Points)$
				    </PathFigure>
			    </PathGeometry.Figures>
		    </PathGeometry>
	    </Path.Data>
    </Path>
    $if(edge.EndArrow)$$arrow(edge.EndArrow)$$endif$

>>

ellipse(ellipse) ::= <<
    <Ellipse Stroke='$ellipse.Stroke$' StrokeThickness='$ellipse.StrokeThickness$' />
>>

namespaces() ::= <<
    xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
    xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
>>

node(node) ::= <<
    <Grid Name='$node.Name$' 
        Canvas.Left='$node.Left$' Canvas.Top='$node.Top$' Width='$node.Width$' Height='$node.Height$'
        Background='Transparent'
        >
        $if(node.Polygon)$$polygon(node.Polygon)$$endif$
        $if(node.Ellipse)$$ellipse(node.Ellipse)$$endif$
        $if(node.Point)$$point(node.Point)$$endif$
        <TextBlock FontFamily='$node.FontFamily$' Foreground='$node.Foreground$'>
            $node.Label$
        </TextBlock>
        $if(node.ToolTip)$
        <Grid.ToolTip>
            $node.ToolTip$
        </Grid.ToolTip>
        $endif$
    </Grid>

>>

path_start_point(point) ::= <<
	<PathFigure.StartPoint>
		$xaml_point(point)$
	</PathFigure.StartPoint>

>>

point(pt) ::= <<
    <Ellipse Stroke='$pt.Stroke$' StrokeThickness='$pt.StrokeThickness$' />
>>

polygon(polygon) ::= <<
    <Polygon Stroke='$polygon.Stroke$' StrokeThickness='$polygon.StrokeThickness$'>
        <Polygon.Points>
            $polygon.Points: { p | $xaml_point(p)$}$
        </Polygon.Points>
    </Polygon>

>>

xaml_bezier_segment(points) ::= <<
	<PolyBezierSegment>
		<PolyBezierSegment.Points>
			$points: { p | $xaml_point(p)$}$
		</PolyBezierSegment.Points>
	</PolyBezierSegment>

>>

xaml_point(point) ::= <<
	<Point X='$point.X$' Y='$point.Y$'/>

>>

";
            stg = new StringTemplateGroup(new StringReader(stgContent), typeof(DefaultTemplateLexer));
        }

        /// <summary>
        /// Returns a fresh instance on each call, so attributes set during one render, such as
        /// canvas in CanvasData.Canvas, do not carry into another.
        /// </summary>
        internal static StringTemplate GetTemplate(string TemplateName)
        {
            return stg.GetInstanceOf(TemplateName);
        }
    }

    /// <summary>
    /// Wraps a layout edge; From and To hold the registered Node instances. Until Graph.AddEdge
    /// sets glEdge, HasEndArrow reads false, EndArrowPos the origin, and writes to ShowArrowHead
    /// are dropped.
    /// </summary>
    public class Edge
    {
		internal Callalin.GraphLayout.Edge glEdge;

        internal bool HasEndArrow
        {
            get
            {
                return glEdge != null && glEdge.BezierInfo.HasEndArrow;
            }
        }

        internal Point EndArrowPos
        {
            get
            {
                if (glEdge != null)
                    return new Point(glEdge.BezierInfo.EndArrowPos.X, glEdge.BezierInfo.EndArrowPos.Y);
                return new Point();
            }
        }

		public Node From { get; set; }

		public Node To { get; set; }

		/// <summary>
		/// Stored only on the layout edge; there is no local backing field.
		/// </summary>
		public bool ShowArrowHead
		{
			get
			{
                if (glEdge != null)
				    return glEdge.ShowArrowHead;
                return false;
			}
			set
			{
                if (glEdge != null)
				    glEdge.ShowArrowHead = value;
			}
		}
	}

    public enum Direction
    {
        Top2Bottom = 0,
        Bottom2Top = 1,
        Left2Right = 2,
        Right2Left = 3
    };
	
	public class Graph : Callalin.GraphLayout.Graph
	{
        /// <summary>
        /// Scales RankSep by 96 each way: EdgeLength 48 stores RankSep 0.5, and RankSep 0.5 reads
        /// back as 48.
        /// </summary>
        public double EdgeLength
        {
            get
            {
                return RankSep * 96;
            }

            set
            {
                RankSep = value / 96;
            }
        }

        /// <summary>
        /// Converts by numeric value to and from the layout enum, so Top2Bottom is passed as 0,
        /// Bottom2Top as 1, and so on.
        /// </summary>
        public Direction Direction
        {
            get
            {
                return (Direction)base.Direction;
            }
            set
            {
                base.Direction = (Callalin.GraphLayout.Direction)value;
            }
        }

        /// <summary>
        /// Default for new edges only; changing it later leaves edges already added as they are.
        /// </summary>
        public bool ShowArrowHeads { get; set; }

		public Graph() : this(Callalin.GraphLayout.GraphType.Directed) { }

		public readonly Nodes Nodes = new Nodes();
		public readonly Edges Edges = new Edges();
        private Callalin.GraphLayout.LayoutInfo LayoutInfo;

        /// <summary>
        /// Arrow heads default on for directed graphs and off for any other GraphType; the
        /// parameterless constructor makes a directed graph.
        /// </summary>
        public Graph(Callalin.GraphLayout.GraphType GraphType) : base(GraphType)
        {
            this.ShowArrowHeads = GraphType == Callalin.GraphLayout.GraphType.Directed;
        }

        /// <summary>
        /// When the name is taken, the existing instance is returned and the argument, with its own
        /// label, shape and tooltip, stays unregistered and without a glNode. Callers should keep
        /// the returned node rather than the one passed in.
        /// </summary>
        public Node AddNode(Node Node)
        {
            if (Nodes[Node.Name] == null)
            {		
    			Callalin.GraphLayout.Node n = base.AddNode(Node.Name);
				// The layout node gets the raw label, not the XAML-escaped LabelInUI.
				n.Label = Node.Label;
                n.Shape = (Callalin.GraphLayout.ShapeType)Node.Shape;
                Node.glNode = n;
                Nodes.Add(Node);
                return Node;
            }
            return Nodes[Node.Name];
        }

        public Node AddNode(string Name)
        {
            return AddNode(new Node(Name));
        }

        public Node AddNode<T>(T t)
        {
            return AddNode(new Node(t.ToString()));
        }

        /// <summary>
        /// Returns the registered nodes in argument order; a repeated name appears twice, as the
        /// same instance.
        /// </summary>
        public Nodes AddNodes(params Node[] Nodes)
        {
            Nodes Ns = new Nodes();
            foreach (var n in Nodes)
                Ns.Add(AddNode(n));
            return Ns;
        }

        public Nodes AddNodes(params string[] Names)
        {
            Nodes Ns = new Nodes();
            foreach (var n in Names)
                Ns.Add(AddNode(n));
            return Ns;
        }

        /// <summary>
        /// Generic and object overloads go through ToString, so values are matched by their text:
        /// adding 1 and "1" gives one node.
        /// </summary>
        public Nodes AddNodes<T>(params T[] Ts)
        {
            return AddNodes(Ts.Select(o => o.ToString()).ToArray());
        }

        public Nodes AddNodes(params object[] Objects)
        {
            return AddNodes(Objects.Select(o => o.ToString()).ToArray());
        }

        public Nodes AddNodes(IEnumerable<Node> Nodes)
        {
            return AddNodes(Nodes.ToArray());
        }

        public Nodes AddNodes(IEnumerable<string> Names)
        {
            return AddNodes(Names.ToArray());
        }

        public Nodes AddNodes<T>(IEnumerable<T> Ts)
        {
            return AddNodes(Ts.Select(o => o.ToString()).ToArray());
        }

        /// <summary>
        /// Each call adds a new edge, with no check here for an existing edge between the same
        /// nodes. Reassigning the parameters to AddNode's result ensures glNode is set even when an
        /// equal-named node was already present.
        /// </summary>
        public Edge AddEdge(Node FromNode, Node ToNode)
        {
            FromNode = AddNode(FromNode);
            ToNode = AddNode(ToNode);
            Callalin.GraphLayout.Edge NewEdge = base.AddEdge(FromNode.glNode, ToNode.glNode);
            NewEdge.ShowArrowHead = this.ShowArrowHeads;
            Edge NewWPFEdge = new Edge();
			NewWPFEdge.ShowArrowHead = ShowArrowHeads;
            NewWPFEdge.From = FromNode;
            NewWPFEdge.To = ToNode;
            NewWPFEdge.glEdge = NewEdge;
            Edges.Add(NewWPFEdge);
            return NewWPFEdge;
        }

        /// <summary>
        /// A single node yields a self-loop.
        /// </summary>
        public Edge AddEdge(Node SameNode)
        {
            return AddEdge(SameNode, SameNode);
        }

        public Edge AddEdge(string FromName, string ToName)
        {
            return AddEdge(AddNode(FromName), AddNode(ToName));
        }

        public Edge AddEdge(string SameName)
        {
            return AddEdge(SameName, SameName);
        }

        public Edge AddEdge<T, U>(T From, U To)
        {
            return AddEdge(From.ToString(), To.ToString());
        }

        public Edge AddEdge<T>(T Same)
        {
            return AddEdge(Same, Same);
        }

        /// <summary>
        /// Consecutive names are chained: ("a","b","c") adds a to b and b to c; one name adds a
        /// self-loop, and none returns an empty collection.
        /// </summary>
        public Edges AddEdges(params string[] Names)
        {
            Edges NewEdges = new Edges();
            if (Names.Length == 1)
            {
                NewEdges.Add(AddEdge(Names[0]));
                return NewEdges;
            }
            for (int i = 1; i < Names.Length; i++)
                NewEdges.Add(AddEdge(Names[i - 1], Names[i]));
            return NewEdges;
        }

        /// <summary>
        /// Same chaining as the string form, over Node instances.
        /// </summary>
        public Edges AddEdges(params Node[] Nodes)
        {
            Edges NewEdges = new Edges();
            if (Nodes.Length == 1)
            {
                NewEdges.Add(AddEdge(Nodes[0]));
                return NewEdges;
            }
            for (int i = 1; i < Nodes.Length; i++)
                NewEdges.Add(AddEdge(Nodes[i - 1], Nodes[i]));
            return NewEdges;
        }

        public Edges AddEdges<T>(params T[] Ts)
        {
            return AddEdges(Ts.Select(o => o.ToString()));
        }

        public Edges AddEdges(params object[] Objects)
        {
            return AddEdges(Objects.Select(o => o.ToString()));
        }

        public Edges AddEdges(IEnumerable<Node> Nodes)
        {
            return AddEdges(Nodes.ToArray());
        }

        public Edges AddEdges(IEnumerable<string> Names)
        {
            return AddEdges(Names.ToArray());
        }

        public Edges AddEdges<T>(IEnumerable<T> Ts)
        {
            return AddEdges(Ts.ToArray());
        }

        /// <summary>
        /// Fan-out: one edge from Node to each member of Nodes.
        /// </summary>
        public Edges AddEdges(Node Node, Nodes Nodes)
        {
            Edges NewEdges = new Edges();
            foreach (var n in Nodes)
                NewEdges.Add(AddEdge(Node, n));
            return NewEdges;
        }

        /// <summary>
        /// Fan-in: one edge from each member of Nodes to Node.
        /// </summary>
        public Edges AddEdges(Nodes Nodes, Node Node)
        {
            Edges NewEdges = new Edges();
            foreach (var n in Nodes)
                NewEdges.Add(AddEdge(n, Node));
            return NewEdges;
        }

        /// <summary>
        /// Every pairing, source by source: 2 sources and 3 targets add 6 edges.
        /// </summary>
        public Edges AddEdges(Nodes From, Nodes To)
        {
            Edges NewEdges = new Edges();
            foreach (var f in From)
                foreach (var t in To)
                    NewEdges.Add(AddEdge(f, t));
            return NewEdges;
        }

        public Canvas Layout()
        {
            return Layout(Callalin.GraphLayout.Engine.Dot);
        }

        /// <summary>
        /// Runs the layout engine, keeps its result and builds a new Canvas sized to the laid-out
        /// dimensions. Call it after all nodes and edges are added, since each node's and edge's
        /// geometry is read at this point.
        /// </summary>
        public Canvas Layout(Callalin.GraphLayout.Engine Engine)
        {
            this.LayoutInfo = base.Layout(Engine);
            CanvasData cd = new CanvasData(this, LayoutInfo.Dimensions.Width, LayoutInfo.Dimensions.Height);
            return cd.Canvas;
        }
    }

    /// <summary>
    /// Edge collection like Nodes but without lookup by name; filled only by Graph.
    /// </summary>
    public class Edges : IEnumerable<Edge>
    {
        private List<Edge> l = new List<Edge>();
        public IEnumerator<Edge> GetEnumerator()
        {
            return l.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return l.GetEnumerator();
        }

        internal void Add(Edge Edge)
        {
            l.Add(Edge);
        }
    }
}
