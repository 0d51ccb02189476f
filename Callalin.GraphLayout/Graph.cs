/*
 * Wraps a native Graphviz graph so managed code can build nodes and edges, run a layout engine and
 * read back positions, sizes and edge curves. A subclass creates the graph through the protected
 * constructor, adds nodes with AddNode and edges with AddEdge, sets Direction, RankSep and the
 * per-node or per-edge attributes, then calls Layout. Layout returns a LayoutInfo whose Node and
 * Edge wrappers hold raw pointers into the native graph, so their properties are only meaningful
 * until Dispose closes that graph. Every Graph instance shares the single static Graphviz context.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Callalin.GraphLayout
{
	public class Point
	{
		/// <summary>
		/// Plain mutable coordinate pair, filled from Graphviz layout output.
		/// </summary>
		public double X;

		public double Y;

		public Point() : this(0, 0)
		{
		}

		public Point(double X, double Y)
		{
			this.X = X;
			this.Y = Y;
		}
	}

	public class Size
	{
		
		/// <summary>
		/// Backing fields for Width and Height; neither setter validates the value.
		/// </summary>
		private double width;
		private double height;

		public double Width
		{
			get { return width; }
			set { width = value; }
		}

		public double Height
		{
			get { return height; }
			set { height = value; }
		}


		public Size() : this(0, 0)
		{
		}

		public Size(double Width, double Height)
		{
			this.Width = Width;
			this.Height = Height;
		}
	}

	public unsafe class Node
	{
		/// <summary>
		/// Pointer into the owning Graph's native graph; it becomes invalid once that graph is
		/// closed.
		/// </summary>
		internal Agnode_t* node;

		unsafe internal Node(Agnode_t* Node)
		{
			node = Node;
		}

		public unsafe Point Position
		{
			get { return new Point(node->u.coord.x, node->u.coord.y); }
		}

		public unsafe Size Dimensions
		{
			// Graphviz keeps node width and height in inches, and the factor 72 converts them to
			// points, the unit used by Position; a 0.75 by 0.5 node gives 54 by 36.
			get { return new Size(node->u.width * 72, node->u.height * 72); }
		}

		public unsafe string Name
		{
			get { return new string(node->name); }
		}

		public unsafe int Sides
		{
			get
			{
				// Reads shape_info as a polygon_t, so this relies on the node's shape being
				// described by a polygon record.
				polygon_t* polygon = (polygon_t*)node->u.shape_info;
				return polygon->sides;
			}
		}

		public unsafe string Label
		{
			set { NativeMethods.Set(node, "label", value); }
		}

		public unsafe ShapeType Shape
		{
			// Unlike Label, this builds the name and value strings separately, and the value is
			// the lowercased ShapeType member name from ShapeName.
			set { NativeMethods.agset(node, NativeMethods.ToAnsiString("shape"), NativeMethods.ShapeName(value)); }
		}

		public unsafe Point this[int Index]
		{
			get
			{
				polygon_t* polygon = (polygon_t*)node->u.shape_info;
				// Index is not checked against the native vertex array before it is read.
				return new Point(polygon->vertices[Index].x, polygon->vertices[Index].y);
			}
		}
	}

	public unsafe class Bezier
	{
		internal bezier* bezierInfo;

		/// <summary>
		/// Leaves bezierInfo null, so Size, HasEndArrow, EndArrowPos and Points must not be read on
		/// an instance made this way.
		/// </summary>
		internal Bezier()
		{
		}

		unsafe internal Bezier(Agedge_t* Edge)
		{
			// Takes only the first bezier in the edge's spline list.
			bezierInfo = Edge->u.spl->list;
		}

		public unsafe int Size
		{
			get { return bezierInfo->size; }
		}

		public unsafe bool HasEndArrow
		{
			// A nonzero eflag means ep holds the tip of the arrow at the head end.
			get { return bezierInfo->eflag != 0; }
		}

		public unsafe Point EndArrowPos
		{
			get { return new Point(bezierInfo->ep.x, bezierInfo->ep.y); }
		}

		public unsafe Point[] Points
		{
			get
			{
				// Copies every control point into new managed Points; in Graphviz's format a curve
				// of n cubic segments has 3n+1 points, so size 4 is a single segment.
				Point[] points = new Point[bezierInfo->size];
				for (int i = 0; i < points.Length; i++)
					points[i] = new Point(bezierInfo->list[i].x, bezierInfo->list[i].y);
				return points;
			}
		}
	}

	public unsafe class Edge
	{
		internal Agnode_t* from;
		internal Agnode_t* to;
		internal Agedge_t* edge;
		internal bezier* bezier;

		unsafe internal Edge(Agedge_t* Edge)
		{
			edge = Edge;
			// Reads head into from and tail into to.
			from = Edge->head;
			to = Edge->tail;
		}

		public unsafe Bezier BezierInfo
		{
			get
			{
				return edge == null ? new Bezier() : new Bezier(edge);
			}
		}

		public unsafe bool ShowArrowHead
		{
			// Reads the current arrowhead attribute back from Graphviz and treats any value other
			// than "none" as visible.
			get { return new string(NativeMethods.agget(edge, NativeMethods.ToAnsiString("arrowhead"))) != "none"; }
			set { NativeMethods.Set(edge, "arrowhead", value ? "normal" : "none"); }
		}
	}

	public unsafe class LayoutInfo
	{
		public Size Dimensions;
		public List<Node> Nodes;
		public List<Edge> Edges;

		internal LayoutInfo()
		{
			// A fresh LayoutInfo is created on each Layout call, so lists from an earlier call are
			// not refilled.
			Nodes = new List<Node>();
			Edges = new List<Edge>();
			Dimensions = new Size();
		}
	}

	public enum Direction { Top2Bottom, Bottom2Top, Left2Right, Right2Left }

	public abstract unsafe partial class Graph : IDisposable
	{
		/// <summary>
		/// Created once when the class initialises and shared by all graphs; gvFreeLayout and
		/// gvLayout take it on every call.
		/// </summary>
		private static GVC_s* context = NativeMethods.gvContext();
		private Agraph_t* graph;
		private LayoutInfo layoutInfo;
		private double ranksep;
		/// <summary>
		/// Read only by SetDirection, which runs at the start of each Layout, so changes take
		/// effect on the next layout.
		/// </summary>
		protected Direction Direction;

		protected Graph(GraphType GraphType)
		{
			// Kind 1 opens a directed graph and 0 an undirected one.
			graph = NativeMethods.agopen(NativeMethods.ToAnsiString("graph"), GraphType == GraphType.Directed ? 1 : 0);
			NativeMethods.agraphattr(graph, NativeMethods.ToAnsiString("rankdir"), NativeMethods.ToAnsiString("TB"));
			NativeMethods.agraphattr(graph, NativeMethods.ToAnsiString("ranksep"), NativeMethods.ToAnsiString("0.5"));
			// Declaring these defaults graph-wide gives every node and edge the attributes that
			// Set and agset later overwrite; "\\N" is Graphviz's placeholder for the node's own
			// name.
			NativeMethods.agnodeattr(graph, NativeMethods.ToAnsiString("label"), NativeMethods.ToAnsiString("\\N"));
			NativeMethods.agnodeattr(graph, NativeMethods.ToAnsiString("shape"), NativeMethods.ToAnsiString("ellipse"));
			NativeMethods.agedgeattr(graph, NativeMethods.ToAnsiString("arrowhead"), NativeMethods.ToAnsiString("normal"));
			// Mirrors the "0.5" just written so the RankSep getter matches the native value before
			// any set.
			ranksep = 0.5;
		}

		protected double RankSep
		{
			get { return ranksep; }
			set
			{
				ranksep = value;
				// InvariantCulture keeps the decimal point, so 0.75 is written as "0.75" and not
				// "0,75" under comma-decimal cultures.
				NativeMethods.Set(graph, "ranksep", value.ToString(CultureInfo.InvariantCulture));
			}
		}

		private void SetDirection()
		{
			// Ordered to match the Direction enum, so Left2Right (value 2) selects "LR".
			string[] rankdir = { "TB", "BT", "LR", "RL" };
			NativeMethods.Set(graph, "rankdir", rankdir[(int)Direction]);
		}

		private void FreeGraph()
		{
			// The layout is freed before the graph itself is closed.
			NativeMethods.gvFreeLayout(context, graph);
			NativeMethods.agclose(graph);
		}

		protected Node AddNode(string Name)
		{
			Agnode_t* node = NativeMethods.agnode(graph, NativeMethods.ToAnsiString(Name));
			return new Node(node);
		}

		protected Edge AddEdge(Node from, Node to)
		{
			// from becomes the tail and to the head of the native edge.
			Agedge_t* edge = NativeMethods.agedge(graph, from.node, to.node);
			return new Edge(edge);
		}

		protected LayoutInfo Layout(Engine engine)
		{
			layoutInfo = new LayoutInfo();
			// Drops any layout left by an earlier call before laying out again.
			NativeMethods.gvFreeLayout(context, graph);
			SetDirection();
			NativeMethods.gvLayout(context, graph, NativeMethods.EngineName(engine));

			// Size comes from the bounding box corners: LL (0,0) and UR (200,150) give 200 by 150.
			layoutInfo.Dimensions.Width = graph->u.bb.UR.x - graph->u.bb.LL.x;
			layoutInfo.Dimensions.Height = graph->u.bb.UR.y - graph->u.bb.LL.y;

			Agnode_t* node = NativeMethods.agfstnode(graph);
			while (node != null)
			{
				layoutInfo.Nodes.Add(new Node(node));
				// Walking each node's outgoing edges lists every edge once, under its tail node.
				Agedge_t* edge = NativeMethods.agfstout(graph, node);
				while (edge != null)
				{
					layoutInfo.Edges.Add(new Edge(edge));
					edge = NativeMethods.agnxtout(graph, edge);
				}
				node = NativeMethods.agnxtnode(graph, node);
			}

			return layoutInfo;
		}

		protected virtual void Dispose(bool disposing)
		{
			// Native memory is freed only on the explicit Dispose path; after it every Node, Edge
			// and Bezier obtained from this graph points at released memory.
			if (disposing)
			{
				FreeGraph();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
