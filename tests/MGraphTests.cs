/*
 * Parses "ab 12 cd" with grammar.mx, read as a file, as source text and as an embedded resource,
 * and compares a rendering of each tree with one expected string. An unmatched character must give
 * exactly one error while the rest still parses.
 */
using System.IO;
using System.Linq;
using Valnodex.MGrammar;
using Xunit;

public class MGraphTests
{
	const string Tokens = "Main([Word(ab) Number(12) Word(cd)])";

	/// <summary>
	/// Renders nodes as Label(children), sequences as [children] and other values by ToString, so
	/// each token's text shows inside its rule's label.
	/// </summary>
	static string Tree(Node Node)
	{
		Assert.False(Node.IsEmpty);
		string children = string.Join(" ", Node.Children.Select(Tree));
		if (Node.IsSequence) return "[" + children + "]";
		return Node.IsNode ? Node.Label + "(" + children + ")" : Node.ToString();
	}

	[Fact]
	public void ParseWithMxReadsTheGrammarFile()
	{
		MGraph graph = MGraphDisplayLibrary.ParseWithMx("grammar.mx", "ab 12 cd");
		Assert.Equal(Tokens, Tree(graph.Root));
		Assert.False(graph.HasIssues);
	}

	[Fact]
	public void ParseReadsTheGrammarSource()
	{
		Assert.Equal(Tokens, Tree(MGraphDisplayLibrary.Parse(File.ReadAllText("grammar.mx"), "ab 12 cd").Root));
	}

	[Fact]
	public void LoadFromResourceReadsTheCallersResource()
	{
		var graph = new MGraph();
		graph.LoadFromResource("grammar.mx");
		graph.ParseString("ab\n12\tcd");
		Assert.Equal(Tokens, Tree(graph.Root));
	}

	[Fact]
	public void UnmatchedCharacterIsAnErrorAndTheRestStillParses()
	{
		MGraph graph = MGraphDisplayLibrary.ParseWithMx("grammar.mx", "ab # 12cd");
		Assert.Equal(Tokens, Tree(graph.Root));
		Assert.True(graph.HasErrors);
		Assert.Single(graph.Errors);
		Assert.Single(graph.AllErrors);
		Assert.False(graph.HasWarnings);
	}
}
