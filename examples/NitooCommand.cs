// The host's part for the wireless (Nitoo) command dialog, which no page calls. Run from the
// repository root after the build, with Mono's C# shell (see README):
//   MONO_IOMAP=all csharp examples/NitooCommand.cs
LoadAssembly("012_calraviaPluginsOpenCommandNitoo/bin/Debug/net48/calravia.Plugins.OpenCommandNitoo.dll");
using System.Collections;
using calravia.Plugins;
using calravia.Plugins.OpenCommandNitoo;

var nitoo = new OpenCommandNitooUtility("en", false, 0);
nitoo.SetValues(new ArrayList { "*#1#2*12*#1*50*300##", "*2#2*1*#7##" });
nitoo.Show();
if (nitoo.GetResponse() == Response.Confirmed)
    Console.WriteLine(nitoo.GetXmlData());
Console.WriteLine(nitoo.GetDescription());
