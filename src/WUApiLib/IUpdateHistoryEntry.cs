/*
 * COM interop view of one Windows Update history entry, exposing only Date and Title.
 * TypeIdentifier marks it as an embedded interop type matched by its Guid, and Title is marshalled
 * as a BSTR.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;
using WUApiLib;
namespace WUApiLib
{
	[Guid("BE56A644-AF0E-4E0E-A311-C1D8E695CBFF")]
	[ComImport]
	[TypeIdentifier]
	public interface IUpdateHistoryEntry
	{
		[DispId(1610743812)]
		DateTime Date
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1610743812)]
			get;
		}

		[DispId(1610743814)]
		string Title
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1610743814)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
	}
}
