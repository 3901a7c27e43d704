using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.

[assembly: AssemblyCompany("DigitalWatchdog")]
[assembly: AssemblyProduct("$(AssemblyName)")]
[assembly: AssemblyCopyright("Copyright © 2018 MELVANIA, LLC. All rights reserved.")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]		
[assembly: ComVisible(false)]

[assembly: AssemblyConfiguration("$(ConfigurationName)")]
[assembly: AssemblyVersion("4.0.33.0")]
[assembly: AssemblyFileVersion("4.0.33.4")]
[assembly: AssemblyInformationalVersion("4.0.33.4")]

internal sealed class ThisAssembly
{
	internal const string AssemblyCopyright = "Copyright © 2018 MELVANIA, LLC. All rights reserved.";
	internal const string AssemblyConfiguration = "Release";
	internal const string AssemblyVersion = "4.0.33.0";
	internal const string AssemblyFileVersion = "4.0.33.4";
	internal const string AssemblyInformationalVersion = "4.0.33.4";

	private ThisAssembly()
	{
	}
}
