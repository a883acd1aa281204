/*
 * Opens a TCP connection to the device's command port, waits for the greeting, sends the password,
 * and then exchanges one line per command. Send writes a line built by Join and parses the reply
 * with Split. A reply other than OK becomes a DeviceException carrying the device's numeric code.
 * Failures to connect, to greet or to read are all reported as CONNECTION_FAILED. Dispose closes
 * the client, and with it the stream shared by the reader and the writer.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace calravia.BtESUProtocol
{
    /// <summary>
    /// The command channel: one line per request and per answer, fields separated by spaces and
    /// URI-escaped. The device greets with "READY"; "OPEN pwd" authenticates; every answer is
    /// "OK fields..." or "ERR code".
    /// </summary>
    public sealed class DeviceSession : IDisposable
    {
        private readonly TcpClient _client = new TcpClient();
        private readonly StreamReader _reader;
        private readonly StreamWriter _writer;

        public DeviceSession(string ip, string openPassword)
        {
            try
            {
                // Wait returning false means the connect had not finished within
                // ProtocolSettings.Timeout milliseconds.
                if (!_client.ConnectAsync(IPAddress.Parse(ip), ProtocolSettings.CommandPort).Wait(ProtocolSettings.Timeout))
                {
                    throw new DeviceException(ErrorCodes.CONNECTION_FAILED, ip);
                }
            }
            catch (Exception ex) when (!(ex is DeviceException))
            {
                // Any other failure, such as a refused connect or an unparsable ip, becomes the
                // same CONNECTION_FAILED. The filter lets the timeout's own DeviceException
                // through unchanged.
                throw new DeviceException(ErrorCodes.CONNECTION_FAILED, ip);
            }
            // With a read timeout, a silent device makes ReadLine fail with IOException instead of
            // blocking without end.
            _client.ReceiveTimeout = ProtocolSettings.Timeout;
            NetworkStream stream = _client.GetStream();
            _reader = new StreamReader(stream, Encoding.UTF8);
            // No BOM, "\n" line ends and AutoFlush make each command leave at once as exactly one
            // line.
            _writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            if (ReadLine() != "READY")
            {
                throw new DeviceException(ErrorCodes.CONNECTION_FAILED, ip);
            }
            // A wrong password comes back as ERR, so Send throws and the constructor returns no
            // session.
            Send("OPEN", openPassword);
        }

        /// <summary>Sends one command and returns the fields of its OK answer.</summary>
        public string[] Send(string command, params string[] args)
        {
            _writer.WriteLine(Join(command, args));
            string[] answer = Split(ReadLine());
            // For example, "OK 1.2 up" returns {"1.2", "up"}, and "ERR 2" throws with
            // WRONG_PASSWORD, the value 2 in ErrorCodes.
            if (answer[0] != "OK")
            {
                throw new DeviceException((ErrorCodes)int.Parse(answer[1]), command);
            }
            return answer.Skip(1).ToArray();
        }

        public static string Join(string command, params string[] args)
        {
            // Escaping keeps spaces inside an argument from splitting fields, and null is sent as
            // an empty field. For example, Join("OPEN", "my pwd") gives "OPEN my%20pwd".
            return string.Join(" ", new[] { command }.Concat(args.Select(a => Uri.EscapeDataString(a ?? ""))));
        }

        public static string[] Split(string line)
        {
            // This reverses Join: it splits on every single space and then unescapes each field.
            return line.Split(' ').Select(Uri.UnescapeDataString).ToArray();
        }

        private string ReadLine()
        {
            try
            {
                string line = _reader.ReadLine();
                if (line != null)
                {
                    return line;
                }
            }
            catch (IOException)
            {
            }
            // Both the end of the stream (null) and a read timeout end here.
            throw new DeviceException(ErrorCodes.CONNECTION_FAILED, "no answer");
        }

        public void Dispose()
        {
            _client.Close();
        }
    }

    public class DeviceException : Exception
    {
        public DeviceException(ErrorCodes code, string message) : base(code + ": " + message)
        {
            Code = code;
        }

        public ErrorCodes Code { get; private set; }
    }
}
