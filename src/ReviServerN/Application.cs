using System.Runtime.InteropServices;

namespace ReviServerN
{
    /// <summary>
    /// The COM class interface of the server: the add-in casts the created server object to it and
    /// calls the IApplication methods through it.
    /// </summary>
    [Guid("373BEB74-A45A-4000-B4E6-1A9F2D04ABEF")]
    [ComImport]
    public interface Application : IApplication
    {
    }
}
