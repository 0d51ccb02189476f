/*
 * Tests dot layouts of small graphs, built through a Graph subclass that exposes its protected
 * node, edge, direction and rank-separation members. The tests read the returned LayoutInfo and
 * the Node objects, whose positions each layout updates. They check rank order in each direction,
 * points lying inside the layout's box, edge splines and end arrows, rectangle vertices and the
 * effect of RankSep.
 */
using System;
using System.Linq;
using Callalin.GraphLayout;
using Xunit;

public class GraphLayoutTests
{
	// A Graph used as Callalin.WPFGraph.Graph uses it, through its protected members.
	class TestGraph : Graph
	{
		public TestGraph(GraphType GraphType) : base(GraphType) { }
		public new Node AddNode(string Name) => base.AddNode(Name);
		public new Edge AddEdge(Node From, Node To) => base.AddEdge(From, To);
		/// <summary>
		/// The direction is kept on the graph rather than passed in, so it is set before the base
		/// Layout(Engine.Dot) runs.
		/// </summary>
		public LayoutInfo Layout(Direction Direction)
		{
			this.Direction = Direction;
			return Layout(Engine.Dot);
		}
		public new double RankSep { set { base.RankSep = value; } }
	}

	static void Inside(LayoutInfo Info, Point Point)
	{
		Assert.InRange(Point.X, 0, Info.Dimensions.Width);
		Assert.InRange(Point.Y, 0, Info.Dimensions.Height);
	}

	static double Distance(Point A, Point B) => Math.Sqrt((A.X - B.X) * (A.X - B.X) + (A.Y - B.Y) * (A.Y - B.Y));

	[Fact]
	public void DotLaysOutAParentBeforeItsChildInEachDirection()
	{
		using (var graph = new TestGraph(GraphType.Directed))
		{
			Node parent = graph.AddNode("parent"), child = graph.AddNode("child");
			graph.AddEdge(parent, child);

			LayoutInfo info = graph.Layout(Direction.Top2Bottom);
			// Top-to-bottom must give the parent the larger Y, so Y grows upward in these
			// coordinates.
			Assert.True(parent.Position.Y > child.Position.Y);
			Assert.Equal(parent.Position.X, child.Position.X, 3);
			Assert.Equal(new[] { "parent", "child" }, info.Nodes.Select(n => n.Name));
			info.Nodes.ForEach(n => Inside(info, n.Position));
			Bezier bezier = Assert.Single(info.Edges).BezierInfo;
			// Four points are the fewest that make one cubic Bezier segment.
			Assert.True(bezier.Size >= 4);
			Assert.Equal(bezier.Size, bezier.Points.Length);
			Inside(info, bezier.Points[0]);
			Assert.True(bezier.HasEndArrow);
			// The arrow's tip must end near the child, no further from its Position than half the
			// child's height plus one.
			Assert.InRange(Distance(bezier.EndArrowPos, child.Position), 0, child.Dimensions.Height / 2 + 1);

			// Laying out the same graph again in a new direction must flip the order along X and
			// still give two nodes and one edge, not copies from the first layout.
			info = graph.Layout(Direction.Left2Right);
			Assert.True(parent.Position.X < child.Position.X);
			Assert.Equal(2, info.Nodes.Count);
			Assert.Single(info.Edges);
		}
	}

	[Fact]
	public void NoEndArrowWithoutArrowHeadOrDirection()
	{
		using (var directed = new TestGraph(GraphType.Directed))
		using (var undirected = new TestGraph(GraphType.Undirected))
		{
			Edge hidden = directed.AddEdge(directed.AddNode("a"), directed.AddNode("b"));
			Assert.True(hidden.ShowArrowHead);
			hidden.ShowArrowHead = false;
			Assert.False(hidden.ShowArrowHead);
			Assert.False(Assert.Single(directed.Layout(Direction.Top2Bottom).Edges).BezierInfo.HasEndArrow);

			// An undirected edge gets no end arrow, even with ShowArrowHead left at its default.
			undirected.AddEdge(undirected.AddNode("a"), undirected.AddNode("b"));
			Assert.False(Assert.Single(undirected.Layout(Direction.Top2Bottom).Edges).BezierInfo.HasEndArrow);
		}
	}

	[Fact]
	public void RectangleHasFourVerticesAtHalfItsSize()
	{
		using (var graph = new TestGraph(GraphType.Directed))
		{
			Node node = graph.AddNode("box");
			node.Shape = ShapeType.Rectangle;
			node.Label = "a much longer label";
			// A name of more bytes than characters
			string euros = new string('\u20AC', 1000);
			Assert.Equal(euros, graph.AddNode(euros).Name);
			graph.Layout(Direction.Top2Bottom);
			Assert.Equal(4, node.Sides);
			Assert.True(node.Dimensions.Width > node.Dimensions.Height);
			// The vertices are taken relative to the node's centre, so each corner of the
			// rectangle lies half the width and half the height away on each axis.
			for (int i = 0; i < 4; i++)
			{
				Assert.Equal(node.Dimensions.Width / 2, Math.Abs(node[i].X), 3);
				Assert.Equal(node.Dimensions.Height / 2, Math.Abs(node[i].Y), 3);
			}
		}
	}

	[Fact]
	public void LargerRankSepPutsRanksFurtherApart()
	{
		Func<double, double> rankDistance = (RankSep) =>
		{
			using (var graph = new TestGraph(GraphType.Directed))
			{
				Node parent = graph.AddNode("parent"), child = graph.AddNode("child");
				graph.AddEdge(parent, child);
				graph.RankSep = RankSep;
				graph.Layout(Direction.Top2Bottom);
				return parent.Position.Y - child.Position.Y;
			}
		};
		// RankSep is in inches and dot places nodes in points, 72 to the inch, so raising RankSep
		// from 1 to 2 must add 72 to the distance between the ranks.
		Assert.Equal(72, rankDistance(2) - rankDistance(1), 3);
	}
}
