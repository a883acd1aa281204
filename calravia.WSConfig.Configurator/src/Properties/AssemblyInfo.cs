using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("calravia.tests")]
[assembly: InternalsVisibleTo("calravia.program.tests")]
