/*
 * Sends one SSDP-style M-SEARCH datagram and collects every reply that arrives before
 * ProtocolSettings.Timeout runs out. Each reply becomes a dictionary of upper-cased header names
 * plus the sender's IP. Refresh runs the search on a background thread between StartWait and
 * StopWait. GetDevices filters the last finished result and renders it as XML. The search thread
 * replaces _devices as a whole, so GetDevices sees the previous list until StopWait fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using calravia.BtESUProtocol;

namespace CalraVia.Common.BtDRAF
{
    public delegate void StartWaitHandler();

    public delegate void StopWaitHandler();

    /// <summary>
    /// Finds devices UPnP-style: an M-SEARCH datagram goes to the discovery target (the settings
    /// btesu.discoveryAddress and btesu.discoveryPort, this machine), and every answer within the
    /// timeout is a device with its header fields (FRIENDLYNAME, MODELNAME, MAC) and its address.
    /// </summary>
    public class BtDRAF
    {
        public event StartWaitHandler StartWait;

        public event StopWaitHandler StopWait;

        private List<Dictionary<string, string>> _devices = new List<Dictionary<string, string>>();

        /// <summary>Starts a search: StartWait now, StopWait from the search thread when it ends.</summary>
        public void Refresh()
        {
            // StartWait runs on the caller's thread, but StopWait runs on the search thread, so UI
            // handlers have to marshal to their own thread.
            StartWait?.Invoke();
            new Thread(() =>
            {
                // A search that gets no answer leaves an empty list.
                _devices = Search();
                StopWait?.Invoke();
            }) { IsBackground = true }.Start();
        }

        /// <summary>The devices whose field attr equals value, as &lt;devices&gt;&lt;device&gt;&lt;friendlyname/&gt;&lt;mac/&gt;&lt;ip/&gt;...</summary>
        public string GetDevices(string attr, string value)
        {
            // The attribute name is upper-cased to match the stored keys, and the value comparison
            // ignores case. For example, GetDevices("modelname", "abc") matches a reply whose
            // MODELNAME is "ABC". A missing FRIENDLYNAME or MAC becomes an empty element, while IP
            // is always present because Search sets it.
            return new XElement("devices", _devices
                .Where(d => d.ContainsKey(attr.ToUpperInvariant()) && string.Equals(d[attr.ToUpperInvariant()], value, StringComparison.OrdinalIgnoreCase))
                .Select(d => new XElement("device",
                    new XElement("friendlyname", d.ContainsKey("FRIENDLYNAME") ? d["FRIENDLYNAME"] : ""),
                    new XElement("mac", d.ContainsKey("MAC") ? d["MAC"] : ""),
                    new XElement("ip", d["IP"])))).ToString(SaveOptions.DisableFormatting);
        }

        private static List<Dictionary<string, string>> Search()
        {
            List<Dictionary<string, string>> found = new List<Dictionary<string, string>>();
            // IPAddress.Parse throws if the setting is not a literal address.
            IPEndPoint target = new IPEndPoint(IPAddress.Parse(ProtocolSettings.DiscoveryAddress), ProtocolSettings.DiscoveryPort);
            // Port 0 lets the system choose a free local port, and the replies come back to it.
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
            {
                // The HOST header carries the target as "address:port", from IPEndPoint.ToString.
                byte[] request = Encoding.ASCII.GetBytes(string.Format("M-SEARCH * HTTP/1.1\r\nHOST: {0}\r\nMAN: \"ssdp:discover\"\r\nMX: 1\r\nST: upnp:rootdevice\r\n\r\n", target));
                udp.Send(request, request.Length, target);
                DateTime end = DateTime.Now.AddMilliseconds(ProtocolSettings.Timeout);
                try
                {
                    while (DateTime.Now < end)
                    {
                        // The socket timeout is the time left, at least 1 ms. For example, with
                        // Timeout 5000 and 4200 ms gone it is 800. When it expires, Receive throws
                        // a SocketException, which is caught below and ends the loop.
                        udp.Client.ReceiveTimeout = Math.Max(1, (int)(end - DateTime.Now).TotalMilliseconds);
                        IPEndPoint sender = null;
                        // Only lines containing ':' count, and the header name is the text before
                        // the first colon. A name repeated within one reply makes ToDictionary
                        // throw ArgumentException.
                        Dictionary<string, string> device = Encoding.UTF8.GetString(udp.Receive(ref sender))
                            .Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Where(l => l.Contains(":"))
                            .ToDictionary(l => l.Substring(0, l.IndexOf(':')).Trim().ToUpperInvariant(), l => l.Substring(l.IndexOf(':') + 1).Trim());
                        // The address comes from the datagram's sender and replaces any IP header
                        // the reply carried.
                        device["IP"] = sender.Address.ToString();
                        found.Add(device);
                    }
                }
                catch (SocketException)
                {
                }
            }
            // Replies gathered before the timeout exception are still returned.
            return found;
        }
    }
}
