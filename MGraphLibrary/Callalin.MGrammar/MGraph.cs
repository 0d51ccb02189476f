/*
 * Loads a compiled grammar from an .mgx file, parses source text with it, and exposes the parse
 * result as a tree of Node wrappers. Load has to run before ParseString, which replaces Root on
 * each call. Each Node asks its own GraphBuilder for a label and successors only when those
 * properties are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Dataflow;

namespace Callalin.MGrammar
{
    public class MGraph
    {
        DynamicParser language;
        public Node Root { get; private set; }

        public void Load(string Path)
        {
            language = DynamicParser.LoadFromMgx(Path, null);
        }

        public void ParseString(string Code)
        {
            Root = new Node { node = language.Parse<object>(null, new StringReader(Code), null) };
        }
    }

    public class Node
    {
        private GraphBuilder gb = new GraphBuilder();
        internal object node = null;
        public string Label 
        { 
            get 
            { 
                try{
                // A null label from GetLabel makes ToString throw, and that is reported as a null
                // Label.
                return gb.GetLabel(node).ToString();
                }
                catch(NullReferenceException){
                return null;
                }
            } 
        }
        
        public IEnumerable<Node> Children
        {
            get
            {
                try
                {
                    // Each successor is wrapped in a new Node, created again on every enumeration.
                    return gb.GetSuccessors(node).Select(n => new Node { node = n , } );
                }
                catch(NullReferenceException){
                // When GetSuccessors throws a NullReferenceException, an empty list is returned
                // instead.
                return new List<Node>();
                }
            }
        }
        public override string ToString()
        {
            return (node != null)? node.ToString():"";
        }
    }
}
