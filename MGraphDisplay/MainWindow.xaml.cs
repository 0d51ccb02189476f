/*
 * Parses an instance document with a chosen Mx grammar and draws the resulting MGraph as a
 * zoomable tree beside the document text and optional Mg source. Three paths are kept in a
 * Configuration object under "mx", "instance" and "mg". The open buttons update these paths. The
 * display button, or startup when mx and instance are both non-empty, calls Display. Display
 * checks the files and parses, then GenGraph walks the MGraph recursively, mirroring each kept
 * node with a tooltip, before the graph is laid out onto a canvas.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using Valnodex.MGrammar;
using Callalin.WPFGraph;
using Graph = Callalin.WPFGraph.Graph;
using Node = Callalin.WPFGraph.Node;

namespace Callalin.MGrammar {
	public partial class MainWindow: Window {
		Callalin.Configuration.Configuration configuration;
		/// <summary>
		/// One transform is shared by every canvas Display builds, so the slider's zoom carries
		/// over when the graph is redrawn.
		/// </summary>
		ScaleTransform zoom = new ScaleTransform();

		public MainWindow() {
			InitializeComponent();
			configuration = new Callalin.Configuration.Configuration();
			if(configuration["mx"] != "" && configuration["instance"] != "") Display(configuration["mx"], configuration["instance"]);
			DisplayMGraph.Click += (object o, RoutedEventArgs evt) => Display(configuration["mx"], configuration["instance"]);
			// A cancelled dialog stores "" as the path, so the next Display reports the grammar as
			// not selected.
			OpenMx.Click += (object o, RoutedEventArgs evt) => { configuration["mx"] = GetPath(configuration["mx"], "Mx Files (*.mx)|*.mx"); GrammarTextBlock.Text = ""; };
			// The instance text shows at once, but the grammar pane stays blank until the next
			// Display.
			OpenInstance.Click += (object o, RoutedEventArgs evt) => { configuration["instance"] = GetPath(configuration["instance"], ""); CodeTextBlock.Text = configuration["instance"] == "" ? "" : File.ReadAllText(configuration["instance"]); GrammarTextBlock.Text = ""; };
			OpenMg.Click += (object o, RoutedEventArgs evt) => configuration["mg"] = GetPath(configuration["mg"], "Mg Files (*.mg)|*.mg");
			Zoom.ValueChanged += (object o, RoutedPropertyChangedEventArgs<double> evt) => zoom.ScaleX = zoom.ScaleY = evt.NewValue;
		}


		/// <summary>
		/// Does nothing beyond a message box when FilesOK fails; otherwise it replaces the
		/// displayed graph.
		/// </summary>
		private void Display(string MxPath, string InstanceDocPath) {
			if(!FilesOK(MxPath, InstanceDocPath)) return;
			string text = File.ReadAllText(InstanceDocPath);
			MGraph g = MGraphDisplayLibrary.ParseWithMx(MxPath, text);
			Graph graph = new Graph {EdgeLength = 30};
			string label = g.Root.Label == null ? g.Root.ToString() : g.Root.Label;
			// The hash code keeps nodes with equal labels, such as two identical tokens, distinct
			// in the graph.
			Node gRoot = new Node(label + g.Root.GetHashCode(), label);
			graph.AddNode(gRoot);

			GenGraph(graph, gRoot, g.Root);

			CodeTextBlock.Text = text;
			Canvas canvas = graph.Layout();
			canvas.LayoutTransform = zoom;
			ScrollViewer sv = new ScrollViewer { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = canvas };
			DisplayGrid.Children.Clear();
			DisplayGrid.Children.Add(sv);
			// The Mg pane only shows text; an unset or missing file just blanks it.
			if(configuration["mg"] != "" && File.Exists(configuration["mg"]))
				GrammarTextBlock.Text = File.ReadAllText(configuration["mg"]);
			else
				GrammarTextBlock.Text = "";
		}

		
		/// <summary>
		/// Links each kept child to parentNode by an edge and recurses, so the graph mirrors the
		/// MGraph tree.
		/// </summary>
		private void GenGraph(Graph g, Node parentNode, Valnodex.MGrammar.Node parentMGNode) {
			AddToolTip(parentNode, parentMGNode);
			// Skips empty children and node children with no non-empty children, so a node whose
			// only children are two empty ones is dropped with its subtree.
			foreach(Valnodex.MGrammar.Node n in parentMGNode.Children.Where((Valnodex.MGrammar.Node child) => !child.IsEmpty && !(child.IsNode && child.Children.Where((Valnodex.MGrammar.Node c) => !c.IsEmpty).Count() == 0))) {
				string label = n.Label == null ? n.ToString() : n.Label;
				Node gNode = new Node(label + n.GetHashCode(), label);
				g.AddEdge(parentNode, gNode);
				GenGraph(g, gNode, n);
			}
		}

		private void AddToolTip(Node gnode, Valnodex.MGrammar.Node mgnode) {
			// "\r" separates the lines; the fourth line is the type name, unlabelled.
			gnode.ToolTip = new ToolTip {
				Content = string.Format("Node: {0}\rEntity: {1}\rSequence: {2}\r{3}\rChildren: {4}",
					mgnode.IsNode, mgnode.IsEntity, mgnode.IsSequence, mgnode.Type.Name, mgnode.Children.Count())
			};
		}


		private string GetPath(string path, string Filter) {
			// With no previous path, the dialog opens in the running assembly's folder.
			path = path == "" ? Assembly.GetExecutingAssembly().Location : path;
			OpenFileDialog dialog = new OpenFileDialog {
				Filter = Filter,
				FileName = path,
				InitialDirectory = new FileInfo(path).DirectoryName
			};
			return dialog.ShowDialog() == true ? dialog.FileName : "";
		}

		/// <summary>
		/// Checks run in order, and only the first failure is reported.
		/// </summary>
		static bool FilesOK(string MxPath, string InstanceDocPath) {
			if(MxPath == "") {
				MessageBox.Show("MGrammar not selected.");
				return false;
			}
			if(InstanceDocPath == "") {
				MessageBox.Show("Instance document not selected.");
				return false;
			}
			if(!File.Exists(MxPath) || !File.Exists(InstanceDocPath)) {
				MessageBox.Show("MGrammar or instance document not found.");
				return false;
			}
			return true;
		}
	}
}
