using System.Reflection;


#region Assembly Attributes

[assembly: AssemblyTitle("IPWorks EDI .NET Edition")]
[assembly: AssemblyDescription("IPWorks EDI .NET Edition")]
[assembly: AssemblyVersion("22.0.8797.0")]

#endregion
