using System.Reflection;

[assembly: AssemblyTitle("SyriNex")]
[assembly: AssemblyProduct("SyriNex")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
