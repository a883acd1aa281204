// The host's part for the wireless (Nitoo) command dialog, which no page calls. Run from the
// repository root after the build, with Mono's C# shell (see README):
//   MONO_IOMAP=all csharp examples/NitooCommand.cs
LoadAssembly("calravia.Plugins.OpenCommandNitoo/bin/Debug/net48/System.Resources.Extensions.dll");
LoadAssembly("calravia.Plugins.OpenCommandNitoo/bin/Debug/net48/calravia.Plugins.dll");
LoadAssembly("calravia.Plugins.OpenCommandNitoo/bin/Debug/net48/calravia.Plugins.OpenCommandNitoo.dll");
using calravia.Plugins;
using calravia.Plugins.OpenCommandNitoo;

// The shell has no binding redirects: the resources' reader is the one shipped beside the plug-in.
var reader = typeof(System.Resources.Extensions.DeserializingResourceReader).Assembly;
AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name.StartsWith("System.Resources.Extensions,") ? reader : null;

// An automation "up" to group 7, and a dimmer at 50% for one minute on device 12.
var nitoo = new OpenCommandNitooUtility("en", false, 0);
nitoo.SetValues(new ArrayList { "*2#2*1*#7##", "*#1#2*12*#1*50*300##" });
nitoo.Show();
if (nitoo.GetResponse() == Response.Confirmed)
    Console.WriteLine(nitoo.GetXmlData());
Console.WriteLine(nitoo.GetDescription());
