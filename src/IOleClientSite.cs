/*
 * Declares the COM interfaces for a control's site in its page and for the container behind that
 * site; the example page implements both.
 */
using System;
using System.Runtime.InteropServices;

namespace ActiveXLibrary
{
    /// <summary>
    /// 控件在页面中的站点
    /// </summary>
    [ComImport, Guid("00000118-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleClientSite
    {
        void SaveObject();

        void GetMoniker(uint dwAssign, uint dwWhichMoniker, [MarshalAs(UnmanagedType.IUnknown)] out object ppmk);

        /// <summary>
        /// The out parameter hands back the container; in the example, PageSite returns its
        /// PageDocument here.
        /// </summary>
        void GetContainer(out IOleContainer ppContainer);
    }

    /// <summary>
    /// 站点背后的页面文档
    /// </summary>
    [ComImport, Guid("0000011B-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleContainer
    {
    }
}
