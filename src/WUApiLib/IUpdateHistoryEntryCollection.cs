/*
 * COM interop view of a collection of update history entries. Its indexer uses DispId 0, the
 * default member, and it takes a zero-based index. Count gives the size, and IEnumerable allows
 * foreach over the entries.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;
using WUApiLib;
namespace WUApiLib
{
	[Guid("A7F04F3C-A290-435B-AADF-A116C3357A5C")]
	[ComImport]
	[TypeIdentifier]
	public interface IUpdateHistoryEntryCollection : IEnumerable
	{
		[DispId(0)]
		IUpdateHistoryEntry this[[In] int index]
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(1610743809)]
		int Count
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1610743809)]
			get;
		}
	}
}
