// Stand-in for Microsoft.VisualBasic.ApplicationServices.ConsoleApplicationBase, the base of My.MyApplication.
// The Visual Basic application model ships with .NET only for Windows, and Debian's Mono has no
// Microsoft.VisualBasic runtime; nothing calls a member of it, so it is empty.
namespace Microsoft.VisualBasic.ApplicationServices
{
    /// <summary>
    /// Unlike the real class, it has no CommandLineArgs or Info.
    /// </summary>
    public class ConsoleApplicationBase
    {
    }
}
