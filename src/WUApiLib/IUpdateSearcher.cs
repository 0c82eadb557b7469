/*
 * COM interop view of the Windows Update searcher, limited to reading history.
 * GetTotalHistoryCount gives the number of entries, and QueryHistory returns Count entries
 * starting at startIndex. Online is a read-write flag.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;
using WUApiLib;
namespace WUApiLib
{
	[Guid("8F45ABF1-F9AE-4B95-A933-F0F66E5056EA")]
	[ComImport]
	[TypeIdentifier]
	public interface IUpdateSearcher
	{
		/// <summary>
		/// Passing 0 and the value from GetTotalHistoryCount requests the whole history in one
		/// collection.
		/// </summary>
		[DispId(1610743819)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IUpdateHistoryEntryCollection QueryHistory([In] int startIndex, [In] int Count);

		[DispId(1610743821)]
		bool Online
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1610743821)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1610743821)]
			[param: In]
			set;
		}

		[DispId(1610743822)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int GetTotalHistoryCount();
	}
}
