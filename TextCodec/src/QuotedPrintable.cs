/*
 * Converts text to and from quoted-printable form one line at a time. The public Encode and Decode
 * overloads accept a char array, a file name or a stream. The array and file overloads wrap their
 * input in a stream and hand it to the stream overloads. Those read with a StreamReader sized by
 * the shared buffer-size field, run each line through QPEncode or QPDecode, end it with CRLF, and
 * either return the result as a string or write it to a newly created file. After each line the
 * Progress event, if subscribed, receives the input stream's position and length.
 */
namespace TextCodec
{
    
    /// <summary>
    /// QuotedPrintable class used to Encode and Decode Char arrayes, Streams and files using QuotedPrintable Algorithem
    /// </summary>
    public class QuotedPrintable
    {
        
        /// <summary>
        /// Buffer size given to every StreamReader and StreamWriter that the overloads create;
        /// FileBufferSize exposes it as the BufferSize enum by casting to and from int.
        /// </summary>
        private int _Buffer_size;
        
        // Constructor
        public QuotedPrintable()
        {
            // Defaults to MB1 until FileBufferSize is set; a change affects only readers and
            // writers created by later calls.
            this._Buffer_size = (int)BufferSize.MB1;
        }
        
        // Buffer size
        public BufferSize FileBufferSize
        {
            get
            {
                return ((BufferSize)(this._Buffer_size));
            }
            set
            {
                this._Buffer_size = ((int)(value));
            }
        }
        
        // Event handler
        public delegate void ProgressEventHandler(int Value, int Total, EventOperation Operation);
        
        /// <summary>
        /// Backing delegate for Progress; it stays null while no handler is attached, which each
        /// overload checks before raising.
        /// </summary>
        private ProgressEventHandler ProgressEvent;
        public event ProgressEventHandler Progress
        {
            // Synchronized locks the instance so that concurrent add and remove calls cannot
            // overwrite each other's combined delegate.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.ProgressEvent = ((ProgressEventHandler)(System.Delegate.Combine(this.ProgressEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.ProgressEvent = ((ProgressEventHandler)(System.Delegate.Remove(this.ProgressEvent, value)));
            }
        }
        
        // Method to Encode Quoted Printable
        private string QPEncode(char[] Chars)
        {
            int I;
            string Encoded = "";
            int J;
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Codes below 32, equal to 61 ('=') or above 126 become '=' plus their uppercase hex
            // code; other characters are copied, so spaces stay literal and '=' becomes "=3D".
            for (J = 0; (J <= (Chars.Length - 1)); J++)
            {
                I = Microsoft.VisualBasic.Strings.Asc(Chars[J]);
                if (((I < 32)
                            | (I == 61))
                            | (I > 126))
                {
                    Encoded = Microsoft.VisualBasic.Conversion.Hex(I).ToUpper();
                    // Hex writes no leading zero, so single-digit codes are padded: a tab (9)
                    // gives "9", which becomes "=09".
                    if ((Encoded.Length == 1))
                    {
                        Encoded = ("0" + Encoded);
                    }
                    builder.Append(("=" + Encoded));
                }
                else
                {
                    builder.Append(Chars[J]);
                }
            }
            return builder.ToString();
        }
        
        // Method to Decode Quoted Printable
        private string QPDecode(char[] Chars)
        {
            int J;
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (J = 0; (J <= (Chars.Length - 1)); J++)
            {
                // An '=' counts as an escape only when two more characters follow on the same
                // line; an '=' in the last two positions is copied literally.
                if (((Chars[J].ToString() == "=") == true) && ((J + 2) < Chars.Length))
                {
                    string Start;
                    // A leading '0' is dropped because Hex of the parsed value has no leading
                    // zero, so the check below would otherwise fail; "=09" gives Start "9", and
                    // Hex(9) is "9".
                    if (((Chars[(J + 1)].ToString() == "0") == true))
                    {
                        Start = Chars[(J + 2)].ToString();
                    }
                    else
                    {
                        Start = (Chars[(J + 1)].ToString() + Chars[(J + 2)].ToString());
                    }
                    // Val reads Start as hex and stops at the first non-hex character, so "ZZ"
                    // yields 0.
                    int E = ((int)(System.Math.Round(Microsoft.VisualBasic.Conversion.Val(("&H" + Start)))));
                    // The escape is accepted only when Hex of the value reproduces Start exactly.
                    // "3D" gives 61 and Hex(61) is "3D", so '=' is appended. Lowercase "3d" or
                    // "ZZ" fail, so only the '=' is copied here and the following two characters
                    // are copied on later passes.
                    if ((Start == Microsoft.VisualBasic.Conversion.Hex(E)))
                    {
                        builder.Append(Microsoft.VisualBasic.Strings.Chr(E));
                        // Skips the two hex digits; the loop's own increment then moves past the
                        // escape.
                        J = (J + 2);
                    }
                    else
                    {
                        builder.Append(Chars[J]);
                    }
                }
                else
                {
                    builder.Append(Chars[J]);
                }
            }
            return builder.ToString();
        }
        
        // Quoted Printable Encode Function Part for Streams
        public string Encode(System.IO.Stream StreamToEncode)
        {
            // detectEncodingFromByteOrderMarks is true, so a byte order mark in the stream takes
            // precedence over Encoding.Default.
            System.IO.StreamReader Reader = new System.IO.StreamReader(StreamToEncode, System.Text.Encoding.Default, true, this._Buffer_size);
            string Line;
            // ReadLine strips CR, LF or CRLF, and the loop appends CRLF, so each output line ends
            // in CRLF, including a last line that had no terminator.
            Line = Reader.ReadLine();
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            while ((Line != null))
            {
                builder.Append((this.QPEncode(Line.ToCharArray()) + "\r\n"));
                Line = Reader.ReadLine();
                // Copying the delegate to a local keeps it from becoming null between the check
                // and the call if a handler is removed on another thread.
                ProgressEventHandler event_ProgressEvent = this.ProgressEvent;
                if ((event_ProgressEvent != null))
                {
                    // Position counts bytes the reader has already buffered, so Value advances in
                    // jumps rather than per line; while a handler is attached, the stream must
                    // support Length and Position.
                    event_ProgressEvent(((int)(StreamToEncode.Position)), ((int)(StreamToEncode.Length)), EventOperation.Encode);
                }
            }
            return builder.ToString();
        }
        
        // Quoted Printable Encode Function Part for Chars
        public string Encode(char[] CharsToEncode)
        {
            // The chars become Encoding.Default bytes so they pass through the same line reader
            // and progress reporting as stream input; Position and Length then refer to this byte
            // buffer.
            System.IO.MemoryStream Stream = new System.IO.MemoryStream(System.Text.Encoding.Default.GetBytes(CharsToEncode));
            string Encoded = this.Encode(Stream);
            Stream.Close();
            return Encoded;
        }
        
        // Quoted Printable Encode Function Part for File
        public string Encode(string FilenameToEncode)
        {
            // FileMode.Open requires the file to exist; the stream opened here is closed once the
            // encoded text is built.
            System.IO.FileStream Stream = new System.IO.FileStream(FilenameToEncode, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            string Encoded = this.Encode(Stream);
            Stream.Close();
            return Encoded;
        }
        
        // Quoted Printable Encode Function Part for Streams and writing on FILE
        public void Encode(System.IO.Stream StreamToEncode, string Filename)
        {
            System.IO.StreamReader Reader = new System.IO.StreamReader(StreamToEncode, System.Text.Encoding.Default, true, this._Buffer_size);
            System.IO.StreamWriter Writer;
            string Line;
            // FileMode.Create makes a new output file or truncates an existing one.
            System.IO.FileStream OutStream = new System.IO.FileStream(Filename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            Writer = new System.IO.StreamWriter(OutStream, System.Text.Encoding.Default, this._Buffer_size);
            Line = Reader.ReadLine();
            while ((Line != null))
            {
                Writer.Write((this.QPEncode(Line.ToCharArray()) + "\r\n"));
                Line = Reader.ReadLine();
                ProgressEventHandler event_ProgressEvent = this.ProgressEvent;
                if ((event_ProgressEvent != null))
                {
                    event_ProgressEvent(((int)(StreamToEncode.Position)), ((int)(StreamToEncode.Length)), EventOperation.Encode);
                }
            }
            // Flush must come before OutStream is closed, because otherwise the writer's buffered
            // text never reaches the file.
            Writer.Flush();
            OutStream.Close();
        }
        
        // Quoted Printable Encode Function Part for Chars and writing on FILE
        public void Encode(char[] CharsToEncode, string Filename)
        {
            // Same byte conversion as the string-returning char overload, but the result goes to
            // Filename instead of being returned.
            System.IO.MemoryStream Stream = new System.IO.MemoryStream(System.Text.Encoding.Default.GetBytes(CharsToEncode));
            this.Encode(Stream, Filename);
            Stream.Close();
        }
        
        // Quoted Printable Encode Function Part for File and writing on FILE
        public void Encode(string FilenameToEncode, string Filename)
        {
            System.IO.FileStream Stream = new System.IO.FileStream(FilenameToEncode, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            this.Encode(Stream, Filename);
            Stream.Close();
        }
        
        // Quoted Printable Decode Function Part for Streams
        public string Decode(System.IO.Stream StreamToDecode)
        {
            // Mirror of the string-returning stream Encode using QPDecode; because decoding is per
            // line, an escape cannot span a line break.
            System.IO.StreamReader Reader = new System.IO.StreamReader(StreamToDecode, System.Text.Encoding.Default, true, this._Buffer_size);
            string Line;
            Line = Reader.ReadLine();
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            while ((Line != null))
            {
                builder.Append((this.QPDecode(Line.ToCharArray()) + "\r\n"));
                Line = Reader.ReadLine();
                ProgressEventHandler event_ProgressEvent = this.ProgressEvent;
                if ((event_ProgressEvent != null))
                {
                    event_ProgressEvent(((int)(StreamToDecode.Position)), ((int)(StreamToDecode.Length)), EventOperation.Decode);
                }
            }
            return builder.ToString();
        }
        
        // Quoted Printable Decode Function Part for Chars
        public string Decode(char[] CharsToDecode)
        {
            // The chars become Encoding.Default bytes before decoding, so non-ASCII characters
            // pass through that encoding first.
            System.IO.MemoryStream Stream = new System.IO.MemoryStream(System.Text.Encoding.Default.GetBytes(CharsToDecode));
            string Decoded = this.Decode(Stream);
            Stream.Close();
            return Decoded;
        }
        
        // Quoted Printable Decode Function Part for File
        public string Decode(string FilenameToDecode)
        {
            // FileMode.Open requires the file to exist; the stream is closed after the decoded
            // text is returned from the stream overload.
            System.IO.FileStream Stream = new System.IO.FileStream(FilenameToDecode, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            string Decoded = this.Decode(Stream);
            Stream.Close();
            return Decoded;
        }
        
        // Quoted Printable Decode Function Part for Streams and writing on FILE
        public void Decode(System.IO.Stream StreamToDecode, string Filename)
        {
            System.IO.StreamReader Reader = new System.IO.StreamReader(StreamToDecode, System.Text.Encoding.Default, true, this._Buffer_size);
            System.IO.StreamWriter Writer;
            string Line;
            // Creates or truncates Filename before any input is read, so the file exists even when
            // the input is empty.
            System.IO.FileStream OutStream = new System.IO.FileStream(Filename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            Writer = new System.IO.StreamWriter(OutStream, System.Text.Encoding.Default, this._Buffer_size);
            Line = Reader.ReadLine();
            while ((Line != null))
            {
                Writer.Write((this.QPDecode(Line.ToCharArray()) + "\r\n"));
                Line = Reader.ReadLine();
                ProgressEventHandler event_ProgressEvent = this.ProgressEvent;
                if ((event_ProgressEvent != null))
                {
                    event_ProgressEvent(((int)(StreamToDecode.Position)), ((int)(StreamToDecode.Length)), EventOperation.Decode);
                }
            }
            // Flushing before closing OutStream moves the writer's buffered text into the file.
            Writer.Flush();
            OutStream.Close();
        }
        
        // Quoted Printable Decode Function Part for Chars
        public void Decode(char[] CharsToDecode, string Filename)
        {
            // Converts to Encoding.Default bytes and writes the decoded lines to Filename.
            System.IO.MemoryStream Stream = new System.IO.MemoryStream(System.Text.Encoding.Default.GetBytes(CharsToDecode));
            this.Decode(Stream, Filename);
            Stream.Close();
        }
        
        // Quoted Printable Decode Function Part for File
        public void Decode(string FilenameToDecode, string Filename)
        {
            // The input file must exist; Filename is created or truncated by the stream overload.
            System.IO.FileStream Stream = new System.IO.FileStream(FilenameToDecode, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            this.Decode(Stream, Filename);
            Stream.Close();
        }
    }
}
