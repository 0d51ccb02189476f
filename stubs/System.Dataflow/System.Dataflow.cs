// Stands in for System.Dataflow, the parser runtime of Microsoft's "Oslo" M SDK, which no registry serves.
// It holds only what Valnodex.MGrammar.MGraph calls. A grammar is plain text, one token rule a line,
// "Name = pattern" with a .NET regular expression; Parse makes a node "Main" whose one successor is the
// sequence of the text's tokens, each a node labelled with its rule's name over the text it matched.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Dataflow
{
	public class DynamicParser
	{
		private readonly List<KeyValuePair<string, Regex>> rules = new List<KeyValuePair<string, Regex>>();

		private DynamicParser(TextReader Grammar)
		{
			string line;
			for (int number = 1; (line = Grammar.ReadLine()) != null; number++)
			{
				if (line.Trim() == "") continue;
				Match rule = Regex.Match(line, @"^\s*(\w+)\s*=\s*(.+?)\s*$");
				if (!rule.Success)
					throw new FormatException("Grammar line " + number + " is not 'Name = pattern': " + line);
				try
				{
					rules.Add(new KeyValuePair<string, Regex>(rule.Groups[1].Value, new Regex(@"\G(?:" + rule.Groups[2].Value + ")")));
				}
				catch (ArgumentException e)
				{
					throw new FormatException("Grammar line " + number + " holds no valid regular expression: " + line, e);
				}
			}
		}

		public static DynamicParser LoadFromFile(string Path, ErrorReporter Reporter)
		{
			using (var reader = File.OpenText(Path)) return new DynamicParser(reader);
		}

		public static DynamicParser LoadFromStream(Stream Stream, ErrorReporter Reporter)
		{
			using (var reader = new StreamReader(Stream)) return new DynamicParser(reader);
		}

		public object Parse(StringTextStream Input, ErrorReporter Reporter)
		{
			string text = Input.Text;
			var tokens = new List<object>();
			int position = 0;
			while (position < text.Length)
			{
				if (char.IsWhiteSpace(text[position]))
				{
					position++;
					continue;
				}
				Match token = null;
				var rule = rules.FirstOrDefault(r => (token = r.Value.Match(text, position)).Length > 0);
				if (rule.Value == null)
				{
					Reporter.Report(new ErrorInformation(ErrorLevel.Error));
					position++;
					continue;
				}
				tokens.Add(new GraphNode(rule.Key, token.Value));
				position += token.Length;
			}
			return new GraphNode("Main", new Sequence(tokens));
		}
	}

	public class StringTextStream
	{
		internal readonly string Text;

		public StringTextStream(string Text)
		{
			this.Text = Text;
		}
	}

	internal class GraphNode
	{
		internal readonly string Label;
		internal readonly object[] Successors;

		internal GraphNode(string Label, params object[] Successors)
		{
			this.Label = Label;
			this.Successors = Successors;
		}
	}

	internal class Sequence
	{
		internal readonly List<object> Elements;

		internal Sequence(List<object> Elements)
		{
			this.Elements = Elements;
		}
	}

	public class GraphBuilder
	{
		public object GetLabel(object Node) => (Node as GraphNode)?.Label;
		public IEnumerable<object> GetSuccessors(object Node) => ((GraphNode)Node).Successors;
		public IEnumerable<object> GetSequenceElements(object Sequence) => ((Sequence)Sequence).Elements;
		public bool IsNode(object Value) => Value is GraphNode;
		public bool IsEntity(object Value) => false;
		public bool IsSequence(object Value) => Value is Sequence;
	}

	public enum ErrorLevel { Error = 0, Warning = 1, Information = 3 }

	public class ErrorInformation
	{
		public ErrorLevel Level { get; private set; }

		internal ErrorInformation(ErrorLevel Level)
		{
			this.Level = Level;
		}
	}

	public abstract class ErrorReporter
	{
		public bool TreatWarningsAsErrors { get; set; }

		protected abstract void OnError(ErrorInformation ErrorInformation);

		internal void Report(ErrorInformation ErrorInformation) => OnError(ErrorInformation);
	}
}
