/*
 * Declares the managed view of a COM dual interface, so calls reach an external server either
 * through its vtable or by dispatch ID. Each of the eight methods passes a file name as a BSTR and
 * a UInt32 by reference, which the server may read and overwrite as the result.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ReviServerN
{
    /// <summary>
    /// The GUID must match the interface ID the COM server exposes, because ComImport makes the
    /// runtime bind to that existing implementation.
    /// </summary>
    [Guid("373BEB74-A45A-4000-B4E6-1A9F2D04ABEF")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IApplication
    {
        /// <summary>
        /// Declaration order fixes each method's vtable slot, so reordering or inserting members
        /// breaks early-bound calls, while late-bound callers use the DispId.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void RicalcolaElementi([MarshalAs(UnmanagedType.BStr), In] string strInfosFileName, [In, Out] ref UInt32 pOperationResult);
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void AssignDataToElems([MarshalAs(UnmanagedType.BStr), In] string strInfosFileName, [In, Out] ref UInt32 pOperationResult);
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void GeneraCmpCnt([MarshalAs(UnmanagedType.BStr), In] string strInfosFileName, [In, Out] ref UInt32 pOperationResult);
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void GeneraSic([MarshalAs(UnmanagedType.BStr), In] string strInfosFileName, [In, Out] ref UInt32 pOperationResult);
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void GeneraCap([MarshalAs(UnmanagedType.BStr), In] string strInfosFileName, [In, Out] ref UInt32 pOperationResult);
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void GeneraMan([MarshalAs(UnmanagedType.BStr), In] string strInfosFileName, [In, Out] ref UInt32 pOperationResult);
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void ExportQS([MarshalAs(UnmanagedType.BStr), In] string strInfosFileName, [In, Out] ref UInt32 pOperationResult);
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void ImportQS([MarshalAs(UnmanagedType.BStr), In] string strInfosFileName, [In, Out] ref UInt32 pOperationResult);
    }
}
