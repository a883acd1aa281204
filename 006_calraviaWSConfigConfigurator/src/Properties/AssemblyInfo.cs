using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("calravia.tests")]
