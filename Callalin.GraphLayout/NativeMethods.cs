/*
 * Declares the native Graphviz and C runtime entry points that Graph and its wrappers call, and
 * converts managed strings into malloc-allocated ANSI buffers for them. Graph passes names and
 * values through ToAnsiString, or through Set, EngineName and ShapeName, which build on it; each
 * call allocates a new buffer that is handed to Graphviz. After the class come managed mirrors of
 * the native Graphviz records, read only through pointers returned by these imports. Their field
 * order has to match the native layout exactly, or every offset read after a mismatch is wrong.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Callalin.GraphLayout;

internal unsafe class NativeMethods {
	/// <summary>
	/// Each import uses Cdecl to match the C libraries' calling convention, and
	/// SuppressUnmanagedCodeSecurity skips the code-access-security stack walk on every call.
	/// </summary>
	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agedge_t* agnxtout(Agraph_t* Graph, Agedge_t* Edge);

	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agedge_t* agfstout(Agraph_t* Graph, Agnode_t* Node);

	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agnode_t* agnxtnode(Agraph_t* Graph, Agnode_t* Node);

	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agnode_t* agfstnode(Agraph_t* Graph);

	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int gvLayout(GVC_s* Context, Agraph_t* Graph, sbyte* Engine);

	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agedge_t* agedge(Agraph_t* Graph, Agnode_t* Tail, Agnode_t* Head);

	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agnode_t* agnode(Agraph_t* Graph, sbyte* Name);

	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int gvFreeContext(GVC_s* Context);

	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void agclose(Agraph_t* Graph);

	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int gvFreeLayout(GVC_s* Context, Agraph_t* Graph);

	/// <summary>
	/// C runtime functions, loaded from a separate library from Graphviz; malloc and strcpy back
	/// the string helpers below.
	/// </summary>
	[DllImport("msvcr80", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void free(void* Memory);

	[DllImport("msvcr80", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int fclose(_iobuf* File);

	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agraph_t* agread(_iobuf* File);

	[DllImport("msvcr80", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern _iobuf* fopen(sbyte* Path, sbyte* Mode);

	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agsym_t* agedgeattr(Agraph_t* Graph, sbyte* Name, sbyte* Value);

	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agsym_t* agnodeattr(Agraph_t* Graph, sbyte* Name, sbyte* Value);

	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agsym_t* agraphattr(Agraph_t* Graph, sbyte* Name, sbyte* Value);

	/// <summary>
	/// Kind selects directed (1) or undirected (0), as Graph's constructor passes it.
	/// </summary>
	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agraph_t* agopen(sbyte* Name, int Kind);

	/// <summary>
	/// Returns the context that every gvLayout and gvFreeLayout call must be given.
	/// </summary>
	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern GVC_s* gvContext();

	[DllImport("msvcr80", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int strcmpi(sbyte* First, sbyte* Second);

	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern sbyte* agget(void* Object, sbyte* Name);

	[DllImport("graphviz", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int agset(void* Object, sbyte* Name, sbyte* Value);

	[DllImport("msvcr80", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* malloc(uint Size);

	[DllImport("msvcr80", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern sbyte* strcpy(sbyte* Destination, sbyte* Source);

	/// <summary>
	/// ansi must already hold room for the converted string and its terminating zero, because
	/// strcpy copies up to that zero with no length check. The string goes through the system ANSI
	/// code page into a temporary HGlobal buffer, which is released right after the copy.
	/// </summary>
	internal static void CopyToAnsi(string str, sbyte* ansi)
	{
		sbyte* temp = (sbyte*)Marshal.StringToHGlobalAnsi(str).ToPointer();
		strcpy(ansi, temp);
		Marshal.FreeHGlobal((IntPtr)temp);
	}

	internal static sbyte* ToAnsiString(string s)
	{
		// at most 3 bytes a character, in a multibyte ANSI code page or in UTF-8 (Mono), and the closing 0
		sbyte* buffer = (sbyte*)malloc((uint)System.Text.Encoding.UTF8.GetMaxByteCount(s.Length));
		// The buffer returned by malloc is filled in place; for "shape" (5 characters) 18 bytes
		// are allocated, well above the 6 used.
		CopyToAnsi(s, buffer);
		return buffer;
	}

	internal static void Set(void* Target, string Name, string Value)
	{
		// Both strings become new buffers on each call, and the attribute is set on whatever
		// graph, node or edge pointer Target holds.
		agset(Target, ToAnsiString(Name), ToAnsiString(Value));
	}

	internal static sbyte* EngineName(Engine engine)
	{
		// Graphviz receives the enum member's name in lower case, so Engine members must be
		// spelled like Graphviz engine names.
		return ToAnsiString(engine.ToString().ToLower());
	}

	internal static sbyte* ShapeName(ShapeType shape)
	{
		// Same scheme as EngineName: the lowercased ShapeType member name must be a valid Graphviz
		// shape.
		return ToAnsiString(shape.ToString().ToLower());
	}
}

// The Graphviz structs as stubs/graphviz/graphviz.h declares them, field for field up to the last field read.
internal struct pointf { public double x, y; }

/// <summary>
/// Bounding box given by its lower-left (LL) and upper-right (UR) corners; Layout takes its width
/// and height from the difference.
/// </summary>
internal struct boxf { public pointf LL, UR; }

internal unsafe struct AgraphInfo { public boxf bb; }

internal unsafe struct Agraph_t { public void* cg; public AgraphInfo u; }

/// <summary>
/// width and height are in inches, which Node.Dimensions converts to points; shape_info is cast by
/// Node to polygon_t.
/// </summary>
internal unsafe struct AgnodeInfo { public pointf coord; public double width, height; public void* shape_info; }

internal unsafe struct Agnode_t { public void* cg; public sbyte* name; public AgnodeInfo u; }

internal unsafe struct AgedgeInfo { public splines* spl; }

/// <summary>
/// tail is declared before head, matching the native order both pointers are read in.
/// </summary>
internal unsafe struct Agedge_t { public void* cg; public Agnode_t* tail, head; public AgedgeInfo u; }

internal unsafe struct splines { public bezier* list; }

/// <summary>
/// list holds size points; sflag/sp and eflag/ep describe the arrows at the start and end of the
/// curve.
/// </summary>
internal unsafe struct bezier { public pointf* list; public int size, sflag, eflag; public pointf sp, ep; }

internal unsafe struct polygon_t
{
	public int regular, peripheries, sides;
	public double orientation, distortion, skew;
	public int option;
	/// <summary>
	/// Every field before vertices must stay declared so that vertices sits at the native offset.
	/// </summary>
	public pointf* vertices;
}

/// <summary>
/// Opaque handles: these are used only through pointers, so they carry no fields.
/// </summary>
internal struct GVC_s { }

internal struct Agsym_t { }

internal struct _iobuf { }
