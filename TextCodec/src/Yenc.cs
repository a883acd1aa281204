/*
 * Encodes binary data as yEnc text, either as one block or split into numbered parts, and decodes
 * yEnc text back into files under an output folder, checking CRC32 and size against the values
 * stated in the control lines. Each Encode overload passes its input to one of three stream-based
 * Encode methods, which wrap the body from yEncode in =ybegin, =ypart and =yend lines and close
 * the stream when done. Each Decode overload hands its input to yDecode as a stream. yDecode reads
 * the text line by line, parses the control lines into a yHeader, writes decoded bytes at the part
 * offset in the named output file and records per-part CRC results in DecodedFile values.
 * CheckDecodedIsOK then reopens each output file that has a stated whole-file CRC and sets IsCRCOK
 * and IsSizeOK, while FileBufferSize sets the read chunk size and Progress reports each chunk or
 * line.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;

namespace TextCodec
{
    public class Yenc
    {
        /// <summary>
        /// Holds the fields parsed from one segment's =ybegin, =ypart and =yend lines. yDecode
        /// starts a fresh instance at each =ybegin, and any field missing from the lines stays 0 or
        /// null.
        /// </summary>
        private struct yHeader
        {
            /// <summary>
            /// Stays 0 unless =ybegin carries part=; yDecode uses it as the key in PartsCRCOK.
            /// </summary>
            public int Part;
            public int LineLength;
            public int Size;
            public string Filename;
            public string CRC;
            public string pCRC;
            /// <summary>
            /// partBegin and partEnd are 1-based inclusive byte offsets from =ypart, and both stay
            /// 0 for single-part input.
            /// </summary>
            public int partBegin;
            public int partEnd;

            /// <summary>
            /// Chaining to this() zeroes every field first, then the three lines are parsed in
            /// order.
            /// </summary>
            public yHeader(string yBegin, string yEnd, string yPart) : this()
            {
                FromYBegin(yBegin);
                FromYEnd(yEnd);
                FromYPart(yPart);
            }

            /// <summary>
            /// Each key is located in a lowercased copy while the value is cut from the original
            /// string, and the positions agree for ASCII text. The values of part=, line= and size=
            /// run up to the next space, so each must be followed by one. name= takes the rest of
            /// the line trimmed, so a name may contain spaces. For example, "=ybegin part=2
            /// line=128 size=10 name=a b.bin" gives Part 2, LineLength 128, Size 10 and Filename "a
            /// b.bin".
            /// </summary>
            public void FromYBegin(string yBegin)
            {
                int i;
                i = yBegin.ToLower().IndexOf("part=");
                if (i != -1)
                {
                    i += 5;
                    var endPos = yBegin.IndexOf(" ", i);
                    Part = Convert.ToInt32(yBegin.Substring(i, endPos - i));
                }
                i = yBegin.ToLower().IndexOf("line=");
                if (i != -1)
                {
                    i += 5;
                    var endPos = yBegin.IndexOf(" ", i);
                    LineLength = Convert.ToInt32(yBegin.Substring(i, endPos - i));
                }
                i = yBegin.ToLower().IndexOf("size=");
                if (i != -1)
                {
                    i += 5;
                    var endPos = yBegin.IndexOf(" ", i);
                    Size = Convert.ToInt32(yBegin.Substring(i, endPos - i));
                }
                i = yBegin.ToLower().IndexOf("name=");
                if (i != -1)
                {
                    i += 5;
                    Filename = yBegin.Substring(i).Trim();
                }
            }

            /// <summary>
            /// Each value runs to the next space or to the end of the line, so either field may
            /// come last. The size= and part= fields are not read here, so Part keeps its value
            /// from =ybegin.
            /// </summary>
            public void FromYEnd(string yEnd)
            {
                int i;
                int endPos;
                i = yEnd.ToLower().IndexOf("pcrc32=");
                if (i != -1)
                {
                    i += 7;
                    endPos = yEnd.IndexOf(" ", i);
                    if (endPos == -1)
                    {
                        pCRC = yEnd.Substring(i);
                    }
                    else
                    {
                        pCRC = yEnd.Substring(i, endPos - i);
                    }
                }
                // The leading space keeps this search from matching the tail of "pcrc32=". Because
                // " crc32=" is 7 characters long, adding 7 lands on the first hex digit.
                i = yEnd.ToLower().IndexOf(" crc32=");
                if (i != -1)
                {
                    i += 7;
                    endPos = yEnd.IndexOf(" ", i);
                    if (endPos == -1)
                    {
                        CRC = yEnd.Substring(i);
                    }
                    else
                    {
                        CRC = yEnd.Substring(i, endPos - i);
                    }
                }
            }

            /// <summary>
            /// The begin= value runs up to the next space, so it must come before end=, and end=
            /// takes the rest of the line trimmed. For example, "=ypart begin=7 end=10" gives
            /// partBegin 7 and partEnd 10.
            /// </summary>
            public void FromYPart(string yPart)
            {
                int i;
                i = yPart.ToLower().IndexOf("begin=");
                if (i != -1)
                {
                    i += 6;
                    var endPos = yPart.IndexOf(" ", i);
                    partBegin = Convert.ToInt32(yPart.Substring(i, endPos - i));
                }
                i = yPart.ToLower().IndexOf("end=");
                if (i != -1)
                {
                    i += 4;
                    partEnd = Convert.ToInt32(yPart.Substring(i).Trim());
                }
            }
        }

        /// <summary>
        /// Result for one decoded output file, where Filename holds the full output path.
        /// PartsCRCOK maps each part number to whether that part's pcrc32 matched. IsSizeOK and
        /// IsCRCOK are set only by CheckDecodedIsOK and otherwise stay false.
        /// </summary>
        public struct DecodedFile
        {
            public string Filename;
            public string StatedCRC;
            public int StatedSize;
            public bool IsSizeOK;
            public bool IsCRCOK;
            public System.Collections.Hashtable PartsCRCOK;

            /// <summary>
            /// Creates the part table, which a default-constructed DecodedFile would leave null.
            /// Because Hashtable is a reference type, copies of this struct share the same table.
            /// </summary>
            public DecodedFile(string Filename) : this()
            {
                PartsCRCOK = new System.Collections.Hashtable();
                this.Filename = Filename;
            }
        }


        /// <summary>
        /// Byte count for each read in crc32 and yEncode, and the buffer size that yDecode passes
        /// to StreamReader.
        /// </summary>
        int _Buffer_size;
        public Yenc()
        {
            _Buffer_size = (int)BufferSize.MB1;
        }

        /// <summary>
        /// The value is stored as its integer, so a BufferSize member's numeric value is the byte
        /// count actually used.
        /// </summary>
        public BufferSize FileBufferSize
        {
            get
            {
                return (BufferSize)_Buffer_size;
            }
            set
            {
                _Buffer_size = (int)value;
            }
        }

        /// <summary>
        /// Value and Total are the stream position and length cast to int, and Operation names the
        /// step that raised the event.
        /// </summary>
        public delegate void ProgressEventHandler(int Value, int Total, EventOperation Operation);

        private event ProgressEventHandler ProgressEvent;

        /// <summary>
        /// Add and remove lock the instance, while raising the event reads ProgressEvent directly.
        /// </summary>
        public event Yenc.ProgressEventHandler Progress
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                ProgressEvent += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                ProgressEvent -= value;
            }
        }

        /// <summary>
        /// Version1_1 also escapes tab (9) and writes no total= field. Version1_3 leaves tab
        /// unescaped and adds total= with the part count to each =ybegin.
        /// </summary>
        public enum yencVersion
        {
            Version1_1,
            Version1_3
        }


        /// <summary>
        /// Builds the 256-entry lookup table for the reflected, table-driven CRC32 that crc32 uses.
        /// Entry n is n shifted right one bit at a time eight times, with Polynom XORed in after
        /// each shift that drops a 1 bit. The table is rebuilt on every crc32 call.
        /// </summary>
        private int[] FillCRCTable()
        {
            int breg;
            int c;
            int j;
            int[] crcTable = new int[256];
            // Changing this constant changes every CRC, so computed values would no longer match
            // stated ones.
            const int Polynom = -306674912;

            breg = 0;

            do
            {
                c = breg;
                j = 8;
                do
                {
                    if ((c & 1) != 0)
                    {
                        // Performs a logical one-bit right shift of a signed int. Clearing bit 0
                        // makes division by 2 exact, and the mask clears the sign bit that signed
                        // division would keep.
                        c = unchecked((int)(((long)c & -2) / 2 & 2147483647));
                        c = (int)unchecked((long)c ^ Polynom);
                    }
                    else
                    {
                        c = unchecked((int)(((long)c & -2) / 2 & 2147483647));
                    }
                    j = unchecked(j - 1);
                } while (j >= 1);
                crcTable[breg] = c;
                breg = unchecked(breg + 1);
            } while (breg <= 255);
            return crcTable;
        }

        /// <summary>
        /// Returns the CRC32 of the bytes from StartStreamPosition through EndStreamPosition
        /// inclusive, as eight uppercase hex digits, and leaves Stream.Position moved. For example,
        /// with start 6, end 9 and a large buffer, 6 + bytes &gt; 9 gives bytes = 9 − 6 + 1 = 4, so
        /// bytes 6..9 are read and Position ends at 10. With end = Length the last request runs one
        /// byte past the stream, and Read returns only what is there.
        /// </summary>
        private string crc32(ref Stream Stream, int StartStreamPosition, int EndStreamPosition)
        {
            int bytes;
            byte[] buffer;
            int crc;
            int i, j;
            int[] crcTable = FillCRCTable();

            // The register starts with all 32 bits set.
            crc = -1;
            bytes = this._Buffer_size;
            buffer = new byte[bytes - 1 + 1];
            Stream.Position = StartStreamPosition;
            while (Stream.Position < EndStreamPosition)
            {
                if (Stream.Position + bytes > EndStreamPosition)
                {
                    // Shrinks the final read so it stops at EndStreamPosition inclusive, and bytes
                    // stays shrunk after that.
                    bytes = (int)(EndStreamPosition - Stream.Position + 1);
                }
                var Count = Stream.Read(buffer, 0, bytes);
                // A zero-byte read means end of stream, which ends the loop even if
                // EndStreamPosition lies further on.
                if (Count == 0)
                {
                    break;
                }
                if (ProgressEvent != null)
                {
                    ProgressEvent((int)Stream.Position, (int)Stream.Length, EventOperation.CRC32);
                }
                for (i = 0; i <= Count - 1; i++)
                {
                    // Each byte takes one table step: the index is the low byte of crc XOR the
                    // data byte. Masking off the low byte makes the signed division by 256 exact,
                    // and & 0xFFFFFF drops the sign extension, giving a logical 8-bit right shift.
                    j = (crc & 0xFF) ^ buffer[i];
                    crc = ((crc & unchecked((int)0xFFFFFF00)) / 0x100) & 0xFFFFFF;
                    crc = crc ^ crcTable[j];
                }
            }
            // The result is inverted and padded to eight uppercase digits. Callers compare it with
            // ==, so a stated CRC matches only in that exact form.
            return string.Format("{0:X8}", ~crc);
        }

        /// <summary>
        /// Copies the Hashtable values into an array. Hashtable enumeration order is not defined,
        /// so the array order need not follow the order of the input, and an empty table gives an
        /// empty array.
        /// </summary>
        private DecodedFile[] getDecodedFileArrayFromHashtable(System.Collections.Hashtable hashtable)
        {
            var df = new DecodedFile[hashtable.Count - 1 + 1];
            int i;
            i = 0;
            var enumerator = hashtable.GetEnumerator();
            while (enumerator.MoveNext())
            {
                df[i] = (DecodedFile)enumerator.Value;
                i += 1;
            }
            return df;
        }

        /// <summary>
        /// Skips entries with an empty StatedCRC, which keep IsCRCOK and IsSizeOK false. For every
        /// other entry it reopens Filename (the full output path set by yDecode), computes the
        /// whole-file CRC and compares the file length with StatedSize. Results are written into
        /// the shared array elements, so callers ignore the return value.
        /// </summary>
        private object CheckDecodedIsOK(ref DecodedFile[] decodedFiles)
        {
            int i;
            FileStream f;
            i = 0;
            object functionReturnValue = null;
            for (i = 0; i <= decodedFiles.Length - 1; i++)
            {
                if (!string.IsNullOrEmpty(decodedFiles[i].StatedCRC))
                {
                    f = new FileStream(decodedFiles[i].Filename, FileMode.Open, FileAccess.Read);
                    Stream stream = f;
                    decodedFiles[i].IsCRCOK = decodedFiles[i].StatedCRC == crc32(ref stream, 0, (int)f.Length);
                    decodedFiles[i].IsSizeOK = decodedFiles[i].StatedSize == f.Length;
                    f.Close();
                }
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Joins OutputPath and Filename, normalizes both paths, and throws unless the result lies
        /// under the folder. For example, OutputPath "C:\out" with Filename "..\x.bin" resolves to
        /// "C:\x.bin", which lacks the prefix "C:\out\" and throws. The comparison ignores case.
        /// </summary>
        private static string GetOutputFilePath(string OutputPath, string Filename)
        {
            var basePath = Path.GetFullPath(OutputPath + @"\");
            var fullPath = Path.GetFullPath(OutputPath + @"\" + Filename);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("The file name '" + Filename + "' points outside the output folder.");
            }
            return fullPath;
        }

        /// <summary>
        /// Copies part results from DecodedFile1 into DecodedFile2 for part numbers that
        /// DecodedFile2 lacks, so on a duplicate part DecodedFile2's result wins. All other fields
        /// come from DecodedFile2, and its shared PartsCRCOK table is changed in place.
        /// </summary>
        private DecodedFile mergeDecodedFile(DecodedFile DecodedFile1, DecodedFile DecodedFile2)
        {
            var enumerator = DecodedFile1.PartsCRCOK.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (!DecodedFile2.PartsCRCOK.ContainsKey(enumerator.Key))
                {
                    DecodedFile2.PartsCRCOK.Add(enumerator.Key, enumerator.Value);
                }
            }
            return DecodedFile2;
        }

        /// <summary>
        /// Lines starting with =y update yHeader and the current output stream. Other lines are
        /// decoded into outStream, and lines before the first =ybegin are skipped. One input may
        /// hold several files or parts in sequence. DecodedFiles is keyed by the name from =ybegin
        /// and holds one DecodedFile per name.
        /// </summary>
        private DecodedFile[] yDecode(ref Stream inStream, string OutputPath)
        {
            // ReadLine strips CR and LF, which is why the encoder escapes those bytes inside a
            // body.
            var sr = new StreamReader(inStream, System.Text.Encoding.Default, true, this._Buffer_size);
            var Line = sr.ReadLine();
            var DecodedFiles = new System.Collections.Hashtable();
            int i;
            FileStream outStream = null;
            var yHeader = new yHeader();
            DecodedFile DF;
            var buffer = new byte[2];
            while (Line != null)
            {
                if (Line.StartsWith("=y"))
                {
                    if (Line.StartsWith("=ybegin"))
                    {
                        // Each segment starts from an empty yHeader, so no field of an earlier
                        // segment carries over.
                        yHeader = new yHeader();
                        yHeader.FromYBegin(Line);
                        if (outStream != null)
                        {
                            outStream.Close();
                        }
                        // OpenOrCreate keeps existing content instead of truncating the file, so
                        // parts decoded in separate calls fill the same file at their own offsets.
                        // The name passes through GetOutputFilePath first, so a name that resolves
                        // outside OutputPath throws before any file opens.
                        outStream = new FileStream(GetOutputFilePath(OutputPath, yHeader.Filename), FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        // At =ybegin, partBegin is 0. The =ypart line that follows a multi-part
                        // =ybegin sets the real offset.
                        if (yHeader.partBegin == 0)
                        {
                            outStream.Position = 0;
                        }
                        else
                        {
                            outStream.Position = yHeader.partBegin - 1;
                        }
                    }
                    else if (Line.StartsWith("=ypart"))
                    {
                        yHeader.FromYPart(Line);
                        // begin= is 1-based, so begin=7 places the next body byte at offset 6.
                        outStream.Position = yHeader.partBegin - 1;
                    }
                    else if (Line.StartsWith("=yend"))
                    {
                        yHeader.FromYEnd(Line);
                        // Only the first =yend seen for a name creates its entry, and later ones
                        // only add part results.
                        if (DecodedFiles.ContainsKey(yHeader.Filename))
                        {
                            DF = (DecodedFile)DecodedFiles[yHeader.Filename];
                            // A part number that is already recorded keeps its first result and is
                            // not checked again.
                            if (!string.IsNullOrEmpty(yHeader.pCRC) && !DF.PartsCRCOK.ContainsKey(yHeader.Part))
                            {
                                Stream crcStream = outStream;
                                // Checks the bytes just written for this part, partBegin−1 through
                                // partEnd−1 inclusive; begin=7 end=10 covers offsets 6..9. This
                                // moves outStream.Position, which the next =ybegin or =ypart sets
                                // again.
                                DF.PartsCRCOK.Add(yHeader.Part, yHeader.pCRC == crc32(ref crcStream, yHeader.partBegin - 1, yHeader.partEnd - 1));
                            }
                            // The value taken from the Hashtable is a boxed copy of the struct, so
                            // it is stored back under the same key.
                            DecodedFiles[yHeader.Filename] = DF;
                        }
                        else
                        {
                            // The full output path is stored so that CheckDecodedIsOK can reopen
                            // the file. StatedSize is the whole-file size taken from =ybegin.
                            DF = new DecodedFile(GetOutputFilePath(OutputPath, yHeader.Filename));
                            DF.StatedSize = yHeader.Size;
                            if (!string.IsNullOrEmpty(yHeader.pCRC))
                            {
                                Stream crcStream = outStream;
                                DF.PartsCRCOK.Add(yHeader.Part, yHeader.pCRC == crc32(ref crcStream, yHeader.partBegin - 1, yHeader.partEnd - 1));
                            }
                            // Only the =yend that creates the entry sets StatedCRC, and crc32
                            // values in later segments for that name are not read.
                            if (!string.IsNullOrEmpty(yHeader.CRC))
                            {
                                DF.StatedCRC = yHeader.CRC;
                            }
                            DecodedFiles.Add(yHeader.Filename, DF);
                        }
                    }
                }
                else if (outStream != null)
                {
                    var charsLine = Line.ToCharArray();
                    var escape = false;
                    int count = 0;
                    buffer = new byte[charsLine.Length - 1 + 1];
                    // bytes starts at the character count and drops by one for each escape
                    // character, so Write emits only the decoded bytes.
                    int bytes = buffer.Length;
                    if (ProgressEvent != null)
                    {
                        ProgressEvent((int)inStream.Position, (int)inStream.Length, EventOperation.Decode);
                    }
                    for (i = 0; i <= charsLine.Length - 1; i++)
                    {
                        // Code 61 is '=', the escape marker, which produces no byte and flags the
                        // next character.
                        byte ascii = (byte)Strings.Asc(charsLine[i]);
                        if (ascii == 61)
                        {
                            escape = true;
                        }
                        else
                        {
                            if (escape)
                            {
                                bytes -= 1;
                                // An escaped character carries an extra 64, and adding 192 mod 256
                                // subtracts it, so '}' (125) becomes 61.
                                ascii = (byte)((ascii + 192) % 256);
                                escape = false;
                            }
                            // Adding 214 mod 256 subtracts 42, undoing the encoder's +42. For
                            // example, 'A' (65) becomes 23 and the escaped 61 becomes 19, so the
                            // line "=}A" writes the 2 bytes 19 and 23.
                            buffer[count] = (byte)((ascii + 214) % 256);
                            count += 1;
                        }
                    }
                    outStream.Write(buffer, 0, bytes);
                }
                Line = sr.ReadLine();
            }
            // Closes the last output file opened by a =ybegin.
            outStream.Close();
            return getDecodedFileArrayFromHashtable(DecodedFiles);
        }

        /// <summary>
        /// Encodes from StartStreamPosition up to but not including EndStreamPosition, unlike
        /// crc32's inclusive end. Each byte becomes (byte + 42) mod 256. NUL, LF, CR and '=', plus
        /// tab under Version1_1, are written as '=' followed by the character for (value + 64) mod
        /// 256. A line is closed after the character that brings it to LineLength or more, so an
        /// escape pair can make a line LineLength + 1 long.
        /// </summary>
        private string yEncode(ref Stream Stream, int StartStreamPosition, int EndStreamPosition, int LineLength, yencVersion Version)
        {
            string yEnc = null;
            int bytes;
            byte[] buffer = null;
            int i, j;
            int encodedByte;
            var sb = new System.Text.StringBuilder();
            bytes = this._Buffer_size;
            buffer = new byte[bytes - 1 + 1];
            Stream.Position = StartStreamPosition;
            while (Stream.Position < EndStreamPosition)
            {
                if (Stream.Position + bytes > EndStreamPosition)
                {
                    bytes = (int)(EndStreamPosition - Stream.Position);
                }
                var Count = Stream.Read(buffer, 0, bytes);
                if (Count == 0)
                {
                    break;
                }
                if (ProgressEvent != null)
                {
                    ProgressEvent((int)Stream.Position, (int)Stream.Length, EventOperation.Encode);
                }
                for (j = 0; j <= Count - 1; j++)
                {
                    // For example, byte 214 gives 0, which is written as "=@", and byte 19 gives
                    // 61, which is written as "=}".
                    encodedByte = ((buffer[j] + 42) % 256);
                    switch (encodedByte)
                    {
                        case 0:
                        case 13:
                        case 10:
                        case 61:
                            yEnc += ("=" + Strings.Chr((encodedByte + 64) % 256));
                            break;
                        default:
                            if (Version == yencVersion.Version1_1 & encodedByte == 9)
                            {
                                yEnc += ("=" + Strings.Chr((encodedByte + 64) % 256));
                            }
                            else
                            {
                                yEnc += Strings.Chr(encodedByte);
                            }
                            break;
                    }
                    if (yEnc.Length >= LineLength)
                    {
                        sb.Append(yEnc + "\r\n");
                        yEnc = "";
                    }
                }
            }
            // The remainder always gets a CRLF. When the last byte completed a line, yEnc is ""
            // and the body ends with an empty line, which yDecode decodes to zero bytes.
            return sb.Append(yEnc + "\r\n").ToString();
        }

        /// <summary>
        /// Wraps the array in a MemoryStream, and only the file-name part of FileName goes into the
        /// headers.
        /// </summary>
        public string[] Encode(byte[] BinaryDataToEncode, string FileName, int LineLength, int Parts = 1, yencVersion Version = yencVersion.Version1_1)
        {
            Stream Stream = new MemoryStream(BinaryDataToEncode);
            return Encode(ref Stream, Path.GetFileName(FileName), LineLength, Parts, Version);
        }

        /// <summary>
        /// Opens the file for reading, and the stream-based overload closes it.
        /// </summary>
        public string[] Encode(string FileNameToEncode, int LineLength, int Parts = 1, yencVersion Version = yencVersion.Version1_1)
        {
            Stream Stream = new FileStream(FileNameToEncode, FileMode.Open, FileAccess.Read);
            return Encode(ref Stream, Path.GetFileName(FileNameToEncode), LineLength, Parts, Version);
        }

        /// <summary>
        /// Splits the data into Parts segments of floor(Length/Parts) bytes, with the last segment
        /// also taking the remainder. For example, Length 10 and Parts 3 give 3, 3 and 4 bytes: 0–2,
        /// 3–5, 6–9. The stream must be seekable and is closed before returning.
        /// </summary>
        public string[] Encode(ref Stream StreamToEncode, string FileName, int LineLength, int Parts = 1, yencVersion Version = yencVersion.Version1_1)
        {
            int i;
            int IncrementBytes;
            var Encoded = new string[Parts - 1 + 1];
            int startByte, endByte;
            // The whole-file CRC is computed once up front. yEncode and the per-part crc32 calls
            // set the stream position themselves afterwards.
            var CRC32 = crc32(ref StreamToEncode, 0, (int)StreamToEncode.Length);
            string header;
            if (Parts > 1)
            {
                // Conversion.Int floors the quotient, and Math.Round only converts the already
                // whole double.
                IncrementBytes = (int)System.Math.Round(Conversion.Int((double)StreamToEncode.Length / Parts));
                for (i = 0; i <= Parts - 1; i++)
                {
                    startByte = i * IncrementBytes;
                    if (i < Parts - 1)
                    {
                        endByte = startByte + IncrementBytes - 1;
                    }
                    else
                    {
                        endByte = (int)(StreamToEncode.Length - 1);
                    }
                    if (Version == yencVersion.Version1_1)
                    {
                        header = "=ybegin part=" + (i + 1) + " line=" + LineLength + " size=" + StreamToEncode.Length + " name=" + Path.GetFileName(FileName) + "\r\n";
                    }
                    else
                    {
                        header = "=ybegin part=" + (i + 1) + " total=" + Parts + " line=" + LineLength + " size=" + StreamToEncode.Length + " name=" + Path.GetFileName(FileName) + "\r\n";
                    }
                    // begin and end are 1-based inclusive, so offsets 6..9 are written as begin=7
                    // end=10.
                    header += "=ypart begin=" + (startByte + 1) + " end=" + (endByte + 1) + "\r\n";
                    // yEncode takes an exclusive end, hence endByte + 1.
                    header += yEncode(ref StreamToEncode, startByte, (endByte + 1), LineLength, Version);
                    // size is the part length. pcrc32 is given the inclusive endByte, which is
                    // what crc32 expects.
                    Encoded[i] = header + "=yend size=" + (endByte - startByte + 1) + " part=" + (i + 1) + " pcrc32=" + crc32(ref StreamToEncode, startByte, endByte) + " crc32=" + CRC32;
                }
            }
            else
            {
                // A single part carries no part= field and no =ypart line, so yDecode sees Part 0
                // and partBegin 0, writes from offset 0 and checks no part CRC. The space before
                // CRLF is harmless because name= is trimmed.
                header = "=ybegin line=" + LineLength + " size=" + StreamToEncode.Length + " name=" + Path.GetFileName(FileName) + " \r\n";
                header += yEncode(ref StreamToEncode, 0, (int)(StreamToEncode.Length), LineLength, Version);
                Encoded[0] = header + "=yend size=" + StreamToEncode.Length + " crc32=" + CRC32;
            }
            StreamToEncode.Close();
            return Encoded;
        }

        /// <summary>
        /// Encodes only the 1-based Part out of Parts, using the same split as the array overload.
        /// For Length 10, Parts 3 and Part 3, this covers offsets 6..9 with =ypart begin=7 end=10
        /// and size=4. Even with Parts 1 the output keeps part= and =ypart lines. The stream is
        /// closed at the end.
        /// </summary>
        public string Encode(ref Stream StreamToEncode, string FileName, int LineLength, int Parts, int Part, yencVersion Version = yencVersion.Version1_1)
        {
            int endByte;
            int IncrementBytes;
            string Encoded;
            IncrementBytes = (int)System.Math.Round(Conversion.Int((double)StreamToEncode.Length / Parts));
                Part -= 1;
                int startByte = Part * IncrementBytes;
                if (Part < Parts - 1)
                {
                    endByte = startByte + IncrementBytes - 1;
                }
                else
                {
                    endByte = (int)(StreamToEncode.Length - 1);
                }
                var header = "";
                if (Version == yencVersion.Version1_1)
                {
                    header = "=ybegin part=" + (Part + 1) + " line=" + LineLength + " size=" + StreamToEncode.Length + " name=" + Path.GetFileName(FileName) + "\r\n";
                }
                else
                {
                    header = "=ybegin part=" + (Part + 1) + " total=" + Parts + " line=" + LineLength + " size=" + StreamToEncode.Length + " name=" + Path.GetFileName(FileName) + "\r\n";
                }
                header += "=ypart begin=" + (startByte + 1) + " end=" + (endByte + 1) + "\r\n";
                header += yEncode(ref StreamToEncode, startByte, (endByte + 1), LineLength, Version);
                // The whole-file CRC is computed here, after the part's pcrc32, as a second pass
                // over the whole stream.
                Encoded = header + "=yend size=" + ((endByte - startByte) + 1) + " part=" + (Part + 1) + " pcrc32=" + crc32(ref StreamToEncode, startByte, endByte) + " crc32=" + crc32(ref StreamToEncode, 0, (int)StreamToEncode.Length);
            StreamToEncode.Close();
            return Encoded;
        }

        public string Encode(byte[] BinaryDataToEncode, string FileName, int LineLength, int Parts, int Part, yencVersion Version = yencVersion.Version1_1)
        {
            Stream Stream = new MemoryStream(BinaryDataToEncode);
            return Encode(ref Stream, Path.GetFileName(FileName), LineLength, Parts, Part, Version);
        }

        public string Encode(string FileNameToEncode, int LineLength, int Parts, int Part, yencVersion Version = yencVersion.Version1_1)
        {
            Stream Stream = new FileStream(FileNameToEncode, FileMode.Open, FileAccess.Read);
            return Encode(ref Stream, Path.GetFileName(FileNameToEncode), LineLength, Parts, Part, Version);
        }

        /// <summary>
        /// Produces the same text as the array overload but writes each part to
        /// PathToEncodedFiles\FileName.part{i}.yenc. Because i is 0-based, part=1 goes to .part0,
        /// and a single part goes to FileName.yenc. FileMode.Create replaces any existing file.
        /// </summary>
        public void Encode(ref Stream StreamToEncode, string FileName, int LineLength, string PathToEncodedFiles, int Parts = 1, yencVersion Version = yencVersion.Version1_1)
        {
            int i;
            int IncrementBytes;
            var CRC32 = crc32(ref StreamToEncode, 0, (int)StreamToEncode.Length);
            int startByte, endByte;
            string header = null;
            string footer;
            StreamWriter SW;
            if (Parts > 1)
            {
                IncrementBytes = (int)System.Math.Round(Conversion.Int((double)StreamToEncode.Length / Parts));
                for (i = 0; i <= Parts - 1; i++)
                {
                    startByte = i * IncrementBytes;
                    if (i < Parts - 1)
                    {
                        endByte = startByte + IncrementBytes - 1;
                    }
                    else
                    {
                        endByte = (int)(StreamToEncode.Length - 1);
                    }
                    if (Version == yencVersion.Version1_1)
                    {
                        header = "=ybegin part=" + (i + 1) + " line=" + LineLength + " size=" + StreamToEncode.Length + " name=" + Path.GetFileName(FileName) + "\r\n";
                    }
                    else
                    {
                        header = "=ybegin part=" + (i + 1) + " total=" + Parts + " line=" + LineLength + " size=" + StreamToEncode.Length + " name=" + Path.GetFileName(FileName) + "\r\n";
                    }
                    header += "=ypart begin=" + (startByte + 1) + " end=" + (endByte + 1) + "\r\n";
                    header += yEncode(ref StreamToEncode, startByte, (endByte + 1), LineLength, Version);
                    // footer holds the complete text of the part, headers included.
                    footer = header + "=yend size=" + (endByte - startByte + 1) + " part=" + (i + 1) + " pcrc32=" + crc32(ref StreamToEncode, startByte, endByte) + " crc32=" + CRC32;
                    // header is reused here as the output file path.
                    header = PathToEncodedFiles + @"\" + FileName + ".part" + i + ".yenc";
                    SW = new StreamWriter(new FileStream(Path.GetFullPath(header), FileMode.Create, FileAccess.Write), System.Text.Encoding.Default);
                    SW.Write(footer);
                    SW.Close();
                }
            }
            else
            {
                header = "=ybegin line=" + LineLength + " size=" + StreamToEncode.Length + " name=" + Path.GetFileName(FileName) + " \r\n";
                header += yEncode(ref StreamToEncode, 0, (int)(StreamToEncode.Length), LineLength, Version);
                footer = header + "=yend size=" + StreamToEncode.Length + " crc32=" + CRC32;
                SW = new StreamWriter(new FileStream(Path.GetFullPath(PathToEncodedFiles + @"\" + FileName + ".yenc"), FileMode.Create, FileAccess.Write), System.Text.Encoding.Default);
                SW.Write(footer);
                SW.Close();
            }
            StreamToEncode.Close();
        }

        public void Encode(byte[] BinaryDataToEncode, string FileName, int LineLength, string PathToEncodedFiles, int Parts = 1, yencVersion Version = yencVersion.Version1_1)
        {
            Stream Stream = new MemoryStream(BinaryDataToEncode);
            Encode(ref Stream, Path.GetFileName(FileName), LineLength, PathToEncodedFiles, Parts, Version);
        }

        public void Encode(string FileNameToEncode, int LineLength, string PathToEncodedFiles, int Parts = 1, yencVersion Version = yencVersion.Version1_1)
        {
            Stream Stream = new FileStream(FileNameToEncode, FileMode.Open, FileAccess.Read);
            Encode(ref Stream, Path.GetFileName(FileNameToEncode), LineLength, PathToEncodedFiles, Parts, Version);
        }

        /// <summary>
        /// Decodes one file and runs the CRC and size checks immediately, so the checks see only
        /// what this one input wrote.
        /// </summary>
        public DecodedFile[] Decode(string FilenameToDecode, string OutputPath)
        {
            DecodedFile[] DF;
            var FS = new FileStream(FilenameToDecode, FileMode.Open, FileAccess.Read);
            Stream Stream = FS;
            DF = yDecode(ref Stream, OutputPath);
            FS = (FileStream)Stream;
            CheckDecodedIsOK(ref DF);
            FS.Close();
            return DF;
        }

        /// <summary>
        /// Closes the stream that the caller passed in.
        /// </summary>
        public DecodedFile[] Decode(Stream StreamToDecode, string OutputPath)
        {
            var DF = yDecode(ref StreamToDecode, OutputPath);
            CheckDecodedIsOK(ref DF);
            StreamToDecode.Close();
            return DF;
        }

        /// <summary>
        /// Dummy is never read and only separates this overload from the file-name one. The text
        /// becomes bytes through Encoding.Default before yDecode reads it back.
        /// </summary>
        public DecodedFile[] Decode(string StringToDecode, string OutputPath, int Dummy)
        {
            DecodedFile[] DF;
            var MS = new MemoryStream(System.Text.Encoding.Default.GetBytes(StringToDecode));
            Stream Stream = MS;
            DF = yDecode(ref Stream, OutputPath);
            MS = (MemoryStream)Stream;
            CheckDecodedIsOK(ref DF);
            MS.Close();
            return DF;
        }

        /// <summary>
        /// Same path as the string overload, with the characters encoded through Encoding.Default.
        /// </summary>
        public DecodedFile[] Decode(char[] CharsToDecode, string OutputPath)
        {
            DecodedFile[] DF;
            var MS = new MemoryStream(System.Text.Encoding.Default.GetBytes(CharsToDecode));
            Stream Stream = MS;
            DF = yDecode(ref Stream, OutputPath);
            MS = (MemoryStream)Stream;
            CheckDecodedIsOK(ref DF);
            MS.Close();
            return DF;
        }

        /// <summary>
        /// Decodes each file in turn into the same OutputPath and merges the results by full output
        /// path. CheckDecodedIsOK runs once after all inputs, so the whole-file CRC and size are
        /// checked on the assembled file.
        /// </summary>
        public DecodedFile[] Decode(string[] FilenamesToDecode, string OutputPath)
        {
            DecodedFile[] DF;
            System.Collections.Hashtable DFs = new System.Collections.Hashtable();
            int i;
            int j;
            FileStream FS;
            DecodedFile[] DF2;
            for (i = 0; i <= FilenamesToDecode.Length - 1; i++)
            {
                FS = new FileStream(FilenamesToDecode[i], FileMode.Open, FileAccess.Read);
                Stream Stream = FS;
                DF2 = yDecode(ref Stream, OutputPath);
                FS = (FileStream)Stream;
                for (j = 0; j <= DF2.Length - 1; j++)
                {
                    if (DFs.ContainsKey(DF2[j].Filename))
                    {
                        // The later input's stated CRC and size win. Part results from earlier
                        // inputs are kept for parts the later input lacks.
                        DFs[DF2[j].Filename] = mergeDecodedFile((DecodedFile)DFs[DF2[j].Filename], DF2[j]);
                    }
                    else
                    {
                        DFs.Add(DF2[j].Filename, DF2[j]);
                    }
                }
                FS.Close();
            }
            DF = getDecodedFileArrayFromHashtable(DFs);
            CheckDecodedIsOK(ref DF);
            return DF;
        }

        /// <summary>
        /// Same merging as the file-list overload, applied to in-memory strings, where Dummy only
        /// selects the overload.
        /// </summary>
        public DecodedFile[] Decode(string[] StringsToDecode, string OutputPath, int Dummy)
        {
            DecodedFile[] DF;
            System.Collections.Hashtable DFs = new System.Collections.Hashtable();
            int i;
            int j;
            MemoryStream MS;
            DecodedFile[] DF2;
            for (i = 0; i <= StringsToDecode.Length - 1; i++)
            {
                MS = new MemoryStream(System.Text.Encoding.Default.GetBytes(StringsToDecode[i]));
                Stream Stream = MS;
                DF2 = yDecode(ref Stream, OutputPath);
                MS = (MemoryStream)Stream;
                for (j = 0; j <= DF2.Length - 1; j++)
                {
                    if (DFs.ContainsKey(DF2[j].Filename))
                    {
                        DFs[DF2[j].Filename] = mergeDecodedFile((DecodedFile)DFs[DF2[j].Filename], DF2[j]);
                    }
                    else
                    {
                        DFs.Add(DF2[j].Filename, DF2[j]);
                    }
                }
                MS.Close();
            }
            DF = getDecodedFileArrayFromHashtable(DFs);
            CheckDecodedIsOK(ref DF);
            return DF;
        }
    }
}
