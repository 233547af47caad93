using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Fast Database Copy")]
[assembly: AssemblyDescription("Copies databases between SQL Server instances.")]
[assembly: AssemblyCompany("LansaTra Software Inc.")]
[assembly: AssemblyProduct("Fast Database Copy")]
[assembly: AssemblyCopyright("Copyright © 2010 LansaTra Software Inc. All rights reserved.")]
[assembly: ComVisible(false)]

// Build and revision are set at compile time: days since 2000-01-01 and two-second units since
// midnight, which AboutBox.BuildNumber and Helper.BuildDate read back.
[assembly: AssemblyVersion("1.0.*")]

[assembly: InternalsVisibleTo("FastDatabaseCopy.Tests")]
