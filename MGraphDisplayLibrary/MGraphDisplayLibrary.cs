/*
 * Creates an MGraph, loads a grammar from a file path or from source text, then parses the code
 * with it and returns the graph.
 */
using System.IO;
using System.Text;

namespace Valnodex.MGrammar
{
    public static class MGraphDisplayLibrary
    {
        public static MGraph ParseWithMx(string MxPath,string Code)
        {
            MGraph mgraph = new MGraph();
            mgraph.Load(MxPath);
            mgraph.ParseString(Code);
            return mgraph;
        }

        public static MGraph Parse(string MgSource,string Code)
        {
            MGraph mgraph = new MGraph();
            // Grammar text becomes UTF-8 bytes in a memory stream.
            mgraph.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(MgSource)));
            mgraph.ParseString(Code);
            return mgraph;
        }
    }
}
