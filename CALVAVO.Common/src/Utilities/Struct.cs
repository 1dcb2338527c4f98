using System;
using System.Runtime.InteropServices;

namespace SCPCGUI.Utilities
{
  ///<summary>Turns bytes laid out as a C structure into that structure</summary>
  public static class Struct
  {
    ///<summary>Reads the structure from the start of the bytes; too few bytes throw</summary>
    public static T Deserialize<T>(byte[] bytes) where T : struct {
      if (bytes == null) {
        throw (new ArgumentNullException("bytes"));
      }
      int requiredBufferSize = Marshal.SizeOf(typeof(T));
      if (requiredBufferSize > bytes.Length) {
        throw (new ArgumentOutOfRangeException("bytes", bytes.Length, "Too few bytes for " + typeof(T).Name));
      }

      IntPtr ptr = Marshal.AllocHGlobal(requiredBufferSize);
      try {
        Marshal.Copy(bytes, 0, ptr, requiredBufferSize);
        return (T)Marshal.PtrToStructure(ptr, typeof(T));
      }
      finally {
        Marshal.FreeHGlobal(ptr);
      }
    }
  }
}
