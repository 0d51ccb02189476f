using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Callalin.GraphLayout;

internal unsafe class NativeMethods {
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agedge_t* agnxtout(Agraph_t* p0, Agedge_t* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agedge_t* agfstout(Agraph_t* p0, Agnode_t* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agnode_t* agnxtnode(Agraph_t* p0, Agnode_t* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agnode_t* agfstnode(Agraph_t* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int gvLayout(GVC_s* p0, Agraph_t* p1, sbyte* p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agedge_t* agedge(Agraph_t* p0, Agnode_t* p1, Agnode_t* p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agnode_t* agnode(Agraph_t* p0, sbyte* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int gvFreeContext(GVC_s* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void agclose(Agraph_t* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int gvFreeLayout(GVC_s* p0, Agraph_t* p1);

	[DllImport("msvcr80", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void free(void* p0);

	[DllImport("msvcr80", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int fclose(_iobuf* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agraph_t* agread(_iobuf* p0);

	[DllImport("msvcr80", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern _iobuf* fopen(sbyte* p0, sbyte* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agsym_t* agedgeattr(Agraph_t* p0, sbyte* p1, sbyte* p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agsym_t* agnodeattr(Agraph_t* p0, sbyte* p1, sbyte* p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agsym_t* agraphattr(Agraph_t* p0, sbyte* p1, sbyte* p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern Agraph_t* agopen(sbyte* p0, int p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern GVC_s* gvContext();

	[DllImport("msvcr80", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int strcmpi(sbyte* p0, sbyte* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern sbyte* agget(void* p0, sbyte* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int agset(void* p0, sbyte* p1, sbyte* p2);

	[DllImport("msvcr80", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* malloc(uint p0);

	[DllImport("msvcr80", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern sbyte* strcpy(sbyte* p0, sbyte* p1);

	internal static void CopyToAnsi(string str, sbyte* ansi)
	{
		sbyte* temp = (sbyte*)Marshal.StringToHGlobalAnsi(str).ToPointer();
		strcpy(ansi, temp);
		Marshal.FreeHGlobal((IntPtr)temp);
	}

	internal static sbyte* ToAnsiString(string s)
	{
		sbyte* buffer = (sbyte*)malloc((uint)(s.Length + 1));
		CopyToAnsi(s, buffer);
		return buffer;
	}

	internal static sbyte* EngineName(Engine engine)
	{
		return ToAnsiString(engine.ToString().ToLower());
	}

	internal static sbyte* ShapeName(ShapeType shape)
	{
		return ToAnsiString(shape.ToString().ToLower());
	}
}
