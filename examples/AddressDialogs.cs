// The host's part for the automation-address (001) and IP-address (011) dialogs, until the
// configurator's pages call them. Run from the repository root after the build (see README):
//   MONO_IOMAP=all csharp examples/AddressDialogs.cs
LoadAssembly("001_calravia/bin/Debug/net48/System.Resources.Extensions.dll");
LoadAssembly("001_calravia/bin/Debug/net48/calravia.Plugins.dll");
LoadAssembly("001_calravia/bin/Debug/net48/calravia.Plugins.AutomationAddress.dll");
LoadAssembly("011_calraviaPluginsIPAddress/bin/Debug/net48/calravia.Plugins.IPAddress.dll");
using calravia.Plugins;
using calravia.Plugins.AutomationAddress;
using calravia.Plugins.IPAddress;

// The shell has no binding redirects: the icons' reader is the one shipped beside the plug-in.
var reader = typeof(System.Resources.Extensions.DeserializingResourceReader).Assembly;
AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name.StartsWith("System.Resources.Extensions,") ? reader : null;

var addresses = new AutomationAddressUtility("en", false, 0, AddressType.actuator, false, true);
addresses.SetXmlData("<addresses><where>11</where><where>#3</where></addresses>");
addresses.Show();
if (addresses.GetResponse() == Response.Confirmed)
    Console.WriteLine(addresses.GetXmlData());
Console.WriteLine(addresses.GetDescription());

var ip = new IPAddressUtility("en", false, 0, 0, "192.168.1.24", true);
ip.SetValues(new ArrayList { "192.168.1.10" });
ip.Show();
if (ip.GetResponse() == Response.Confirmed)
    Console.WriteLine(ip.GetValues()[0]);
