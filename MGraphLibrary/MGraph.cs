using System;
using System.Collections.Generic;
using System.Linq;
using System.Dataflow;
using System.IO;
using System.Reflection;

namespace Valnodex.MGrammar
{
	/// <summary>
	/// MGraph: Generic Graph structure for processing MGrammar trees
	/// </summary>
	public class MGraph
	{
		System.Dataflow.DynamicParser language;
		/// <summary>
		/// Returns the top node of the Tree
		/// </summary>
		public Node Root { get; private set; }
		/// <summary>
		/// ErrorInformation Level 0
		/// </summary>
		public List<ErrorInformation> Errors { get; set; }
		/// <summary>
		/// ErrorInformation Level 1
		/// </summary>
		public List<ErrorInformation> Warnings { get; set; }
		/// <summary>
		/// ErrorInformation Level 3
		/// </summary>
		public List<ErrorInformation> Messages { get; set; }
		/// <summary>
		/// Array of all ErrorInforamtion
		/// </summary>
		public List<ErrorInformation> AllErrors { get; set; }

		/// <summary>
		/// These read lists that only ParseString assigns, so calling any of them before a parse
		/// throws NullReferenceException.
		/// </summary>
		public bool HasErrors => Errors.Count > 0;
        public bool HasWarnings => Warnings.Count > 0;
		public bool HasMessages => Messages.Count > 0;
		public bool HasIssues => AllErrors.Count > 0;

        /// <summary>
		/// Load language definition from file
		/// </summary>
		/// <param name="Path">Full of relative path to MGraph language definition file</param>
		public void Load(string Path)
		{
			language = DynamicParser.LoadFromFile(Path, null);
		}
		/// <summary>
		/// Load language definition from resource embeded in assembly
		/// </summary>
		/// <param name="ResourceName">Resource name, ex. MyNamespace.MyFile.MGres</param>
		public void LoadFromResource(string ResourceName)
		{
			// The resource is looked up in the assembly that called this method, not in this
			// library.
			var assembly = Assembly.GetCallingAssembly();
			language = DynamicParser.LoadFromStream(assembly.GetManifestResourceStream(ResourceName), null);
		}
		/// <summary>
		/// Load language definition from any stream, you can use that to load your language from SQL database
		/// </summary>
		/// <param name="stream"></param>
		public void LoadFromStream(Stream stream)
		{
			language = DynamicParser.LoadFromStream(stream, null);
		}
		/// <summary>
		/// Parse MGrammar code into nodes
		/// </summary>
		/// <param name="Code">MGrammar code</param>
		public void ParseString(string Code)
		{
			var errorReporter = new MGErrorReporter();
			
			// Root is always a new wrapper after a parse, so test Root.IsEmpty rather than
			// comparing Root to null.
			this.Root = new Node() { node = language.Parse(new StringTextStream(Code), errorReporter) };
			// AllErrors is the reporter's own list, while Errors, Warnings and Messages are
			// filtered copies made once here, so changes to one of them are not seen in the
			// others.
			this.AllErrors = errorReporter.Errors;
			this.Errors = errorReporter.Errors.Where(e => e.Level == ErrorLevel.Error).ToList();
			this.Warnings = errorReporter.Errors.Where(e => e.Level == ErrorLevel.Warning).ToList();
			this.Messages = errorReporter.Errors.Where(e => e.Level == ErrorLevel.Information).ToList();
		}
	}
	/// <summary>
	/// Node -- generic data catagory
	/// </summary>
	public class Node
	{
		private System.Dataflow.GraphBuilder gb = new GraphBuilder();
		internal object node;

		/// <summary>
		/// Returns node Lable that associated with type (normal is ElementName.Token)
		/// </summary>
		public string Label
		{
			get
			{
				try
				{
					// A null label makes ToString throw, and that case returns null.
					return gb.GetLabel(node).ToString();
				}
				catch (NullReferenceException)
				{
					return null;
				}
			}
		}
		/// <summary>
		/// Returns childenre of the node, good for looping
		/// </summary>
		public IEnumerable<Node> Children
		{
			get
			{
				// Sequences are checked before nodes. Empty nodes, entities and other values give
				// an empty list.
				if (node == null) return new List<Node>();
				else if (IsSequence) return gb.GetSequenceElements(node).Select((object n) => new Node() { node = n });
				else if (IsNode) return gb.GetSuccessors(node).Select((object n) => new Node() { node = n });
                else return new List<Node>();
			}
		}
		/// <summary>
		/// Is node actually a node? Returns false is node is empty or Enity
		/// </summary>
		public bool IsNode
		{
			get
			{
				return node != null && gb.IsNode(node);
			}
		}
        /// <summary>
        /// Is node actually a Entity(refrence to other node?) Retunrs false if node is empty, Node or Sequence
        /// </summary>
		public bool IsEntity
		{
			get
			{
				return node != null && gb.IsEntity(node);
			}
		}
        /// <summary>
        /// Is node actually a Sequence? Returns false is node is Entity or empty
        /// </summary>
		public bool IsSequence
		{
			get
			{
				return node != null && gb.IsSequence(node);
			}
		}
        /// <summary>
        /// Is the node empty? Returns ture if node is the empty node
        /// </summary>
		public bool IsEmpty
		{
			get
			{
				return node == null;
			}
		}
		/// <summary>
		/// Type of the object
		/// </summary>
		public Type Type
		{
			get
			{
				// An empty node reports object as its type.
				if (node == null) return typeof(object);
				return node.GetType();
			}
		}

        /// <summary>
        /// Returns a string that represents the current node.
        /// </summary>
        /// <returns>
        /// A string that represents the current node.
        /// </returns>
        public override string ToString()
        {
	        // An empty node renders as an empty string.
	        return node != null ? node.ToString() : "";
        }
    }

	class MGErrorReporter : ErrorReporter
	{
		protected override void OnError(ErrorInformation errorInformation)
		{
			this.TreatWarningsAsErrors = true;
			Errors.Add(errorInformation);
		}

		public List<ErrorInformation> Errors = new List<ErrorInformation>();
	}
}
