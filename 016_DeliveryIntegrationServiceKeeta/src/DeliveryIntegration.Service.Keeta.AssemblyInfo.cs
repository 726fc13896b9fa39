using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyVersion("1.4.53.0")]
[assembly: AssemblyFileVersion("1.4.53.0")]
[assembly: AssemblyInformationalVersion("1.4.53-alpha+310")]
