// Stand-in for the native CALVAVO.Interop.dll (the controller's own XML-to-binary converter and
// rule checker), which cannot be had. See README.md, "Stand-ins".
using System.Reflection;

[assembly: AssemblyTitle("CALVAVO.Interop (stand-in)")]
[assembly: AssemblyDescription("Stand-in for the native CALVAVO.Interop.dll converter library")]

// XS26InteropLibrary.GetLibraryVersion reports the major part of this version; App refuses
// versions below 3.
[assembly: AssemblyVersion("3.0.0.0")]
[assembly: AssemblyFileVersion("3.0.0.0")]
