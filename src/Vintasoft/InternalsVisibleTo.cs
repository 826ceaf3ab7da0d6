// The project sets GenerateAssemblyInfo to false, which also drops its <InternalsVisibleTo> item.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Imaging.Tests")]
