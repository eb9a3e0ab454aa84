// Stand-in for Microsoft.VisualBasic.Devices.Computer, the base of My.MyComputer.
// The Visual Basic application model ships with .NET only for Windows, and Debian's Mono has no
// Microsoft.VisualBasic runtime; nothing calls a member of it, so it is empty.
namespace Microsoft.VisualBasic.Devices
{
    /// <summary>
    /// Unlike the real class, it has no FileSystem or Registry.
    /// </summary>
    public class Computer
    {
    }
}
