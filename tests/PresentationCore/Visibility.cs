/*
 * Declares a three-valued Visibility enum in System.Windows, in an assembly versioned 4.0.0.0.
 */
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public enum Visibility { Visible, Hidden, Collapsed }
}
