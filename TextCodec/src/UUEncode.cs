using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;
using System.Collections;

namespace TextCodec
{
    public class UUEncode
	{

		int _Buffer_size;
		public UUEncode()
		{
			_Buffer_size = (int)BufferSize.MB1;
		}
		/// <summary>
		/// The enum value is used directly as the byte count for the StreamReader buffer.
		/// </summary>
		public BufferSize FileBufferSize {
			get { return (BufferSize)_Buffer_size; }
			set { _Buffer_size = (int)value; }
		}
		public delegate void ProgressEventHandler(int Value, int Total, EventOperation Operation);
		public event ProgressEventHandler Progress;
		const int BlockSize = 45;
		/// <summary>
		/// The length character is the byte count plus 32, with zero written as backquote. Example:
		/// a full 45-byte line starts with 'M' (77).
		/// </summary>
		string EncodeLineLengthChar(short c)
		{
			if (c == 0) {
				return "`";
			} else {
				c += 32;
				return Strings.Chr(c).ToString();
			}
		}
		byte EncodeLineLengthByte(short c)
		{
			if (c == 0) {
				return Encoding.Default.GetBytes("`")[0];
			} else {
				c += 32;
				return (byte)c;
			}
		}
		string UUEncodeCharArray(char[] Chars)
		{
			byte[] inp, outp;
			int i;
			StringBuilder res = new StringBuilder();

			outp = new byte[4];
			inp = new byte[3];

			if (Chars.Length % 3 != 0)  Chars = (char[])Utils.CopyArray(Chars, new char[Chars.Length - 1 + (3 - Chars.Length % 3) + 1]);

			//prendo 3 a 3 i caratteri e li trasformo in 4 byte
			i = 0;
			while (i <= Chars.Length - 1) {
				inp[0] = (byte)Strings.Asc(Chars[i]);
				inp[1] = (byte)Strings.Asc(Chars[i + 1]);
				inp[2] = (byte)Strings.Asc(Chars[i + 2]);

				outp[0] = (byte)(inp[0] / 4 + 32);
				outp[1] = (byte)(inp[0] % 4 * 16 + (inp[1] / 16 + 32));
				outp[2] = (byte)(inp[1] % 16 * 4 + (inp[2] / 64 + 32));
				outp[3] = (byte)(inp[2] % 64 + 32);

				if (outp[0] == 32)  outp[0] = 96;
				if (outp[1] == 32)  outp[1] = 96;
				if (outp[2] == 32)  outp[2] = 96;
				if (outp[3] == 32)  outp[3] = 96;

				//converto e aggiungo all'array di uscita
                res.Append(Strings.Chr(outp[0]));
                res.Append(Strings.Chr(outp[1]));
                res.Append(Strings.Chr(outp[2]));
                res.Append(Strings.Chr(outp[3]));
				i += 3;
			}
			return res.ToString();
		}
		byte[] UUEncodeByteArray(byte[] Bytes)
		{
			byte[] inp, outp;
			int i, j;
			ArrayList res = new ArrayList();

			outp = new byte[4];
			inp = new byte[3];

			//se la lunghezza dell'array non è un multiplo di 3, crea un array di lunghezza pari al multiplo di 3 più vicino
			if (Bytes.Length % 3 != 0) {
				// Pads with zero bytes up to the next multiple of 3, so the loop can always read
				// i+2. Example: 4 bytes become 6.
				Bytes = (byte[])Utils.CopyArray(Bytes, new byte[Bytes.Length - 1 + (3 - Bytes.Length % 3) + 1]);
			}

			//prende 3 a 3 i byte dell'array e li trasforma prima in caratteri e poi in byte
			i = 0;
			while (i <= Bytes.Length - 1) {
				inp[0] = Bytes[i];
				inp[1] = Bytes[i + 1];
				inp[2] = Bytes[i + 2];

				// Splits 3 bytes into four 6-bit groups and adds 32 to each. Example: "Cat" (67,
				// 97, 116) gives groups 16, 54, 5, 52, which encode as "0V%T".
				outp[0] = (byte)(inp[0] / 4 + 32);
				outp[1] = (byte)(inp[0] % 4 * 16 + (inp[1] / 16 + 32));
				outp[2] = (byte)(inp[1] % 16 * 4 + (inp[2] / 64 + 32));
				outp[3] = (byte)(inp[2] % 64 + 32);

				// A zero group is written as backquote (96) instead of space. The decoders map 96
				// back to 32, so both sides must keep this pair in step.
				if (outp[0] == 32)  outp[0] = 96;
				if (outp[1] == 32)  outp[1] = 96;
				if (outp[2] == 32)  outp[2] = 96;
				if (outp[3] == 32)  outp[3] = 96;

				//aggiunge all'arrayList
				res.Add(outp[0]);
				res.Add(outp[1]);
				res.Add(outp[2]);
				res.Add(outp[3]);
				i += 3;
			}
			//converte l'ArrayList in un Array di Byte
			byte[] tmpByte = new byte[res.Count];
			for (j = 0; j <= res.Count - 1; j++) {
				tmpByte[j] = (byte)(res[j]);
			}
			return tmpByte;
		}
		string UUDecodeCharArray(char[] Chars, int numBytes)
		{
			byte[] writeBuffer, charSplit;
			int i;
			StringBuilder res = new StringBuilder();

			charSplit = new byte[4];
			writeBuffer = new byte[3];

			//prende 4 a 4 i caratteri dall'array e li converte nei 3 byte originali
			for (i = 0; i <= Chars.Length - 1; i += 4) {
				charSplit[0] = (byte)Strings.Asc(Chars[i]);
				charSplit[1] = (byte)Strings.Asc(Chars[i + 1]);
				charSplit[2] = (byte)Strings.Asc(Chars[i + 2]);
				charSplit[3] = (byte)Strings.Asc(Chars[i + 3]);

				//se è un accento grave (ASCII = 96), lo converte in spazio (ASCII = 32)
				if (charSplit[0] == 96)  charSplit[0] = 32;
				if (charSplit[1] == 96)  charSplit[1] = 32;
				if (charSplit[2] == 96)  charSplit[2] = 32;
				if (charSplit[3] == 96)  charSplit[3] = 32;

				//converte i 4 byte nei 3 byte originali (in formato Byte)
				writeBuffer[0] = (byte)((charSplit[0] - 32) * 4 + (charSplit[1] - 32) / 16);
				// Using charSplit[1] % 16 without subtracting 32 works because 32 is a multiple of
				// 16. The same holds at % 4 on the next line.
				writeBuffer[1] = (byte)((charSplit[1] % 16) * 16 + (charSplit[2] - 32) / 4);
				writeBuffer[2] = (byte)(charSplit[2] % 4 * 64 + (charSplit[3] - 32));

				//fa il cast in caratteri e aggiunge all'array di uscita
				//se ha superato il numero di byte da scrivere, scrive solo i byte necessari
                if (res.Length + 3 > numBytes) {
					int j;
				for (j = 0; j <= numBytes - res.Length - 1; j++) {
                    res.Append(ByteToChar(writeBuffer[j]));
					}
				} else {
                    res.Append(ByteToChar(writeBuffer[0]));
                    res.Append(ByteToChar(writeBuffer[1]));
                    res.Append(ByteToChar(writeBuffer[2]));
				}
			}
			return res.ToString();
		}
		byte[] UUDecodeBytesArray(byte[] Bytes, int numBytes)
		{
			int iChar;
			byte[] charSplit = new byte[4], writeBuffer;
			ArrayList res = new ArrayList();

			writeBuffer = new byte[3];

			//prende 4 a 4 i caratteri dall'array e li converte nei 3 byte originali
			for (iChar = 0; iChar <= Bytes.Length - 1; iChar += 4) {
				charSplit[0] = Bytes[iChar];
				charSplit[1] = Bytes[iChar + 1];
				charSplit[2] = Bytes[iChar + 2];
				charSplit[3] = Bytes[iChar + 3];

				//se è un accento grave (ASCII = 96), lo converte in spazio (ASCII = 32)
				if (charSplit[0] == 96)  charSplit[0] = 32;
				if (charSplit[1] == 96)  charSplit[1] = 32;
				if (charSplit[2] == 96)  charSplit[2] = 32;
				if (charSplit[3] == 96)  charSplit[3] = 32;

				//converte i 4 byte nei 3 byte originali (in formato Byte)
				writeBuffer[0] = (byte)((charSplit[0] - 32) * 4 + (charSplit[1] - 32) / 16);
				writeBuffer[1] = (byte)((charSplit[1] % 16) * 16 + (charSplit[2] - 32) / 4);
				writeBuffer[2] = (byte)(charSplit[2] % 4 * 64 + (charSplit[3] - 32));

				//aggiunge all'arrayList
				//se ha superato il numero di byte da scrivere, scrive solo i byte necessari
				if (res.Count + 3 > numBytes) {
					int i;
					for (i = 0; i <= numBytes - res.Count - 1; i++) {
						res.Add(writeBuffer[i]);
					}
				} else {
					res.Add(writeBuffer[0]);
					res.Add(writeBuffer[1]);
					res.Add(writeBuffer[2]);
				}
			}
			//converte l'ArrayList in un Array
			byte[] tmpByte = new byte[res.Count];
			for (int j = 0; j <= res.Count - 1; j++) {
				tmpByte[j] = (byte)(res[j]);
			}
			return tmpByte;
		}
		object ByteToChar(byte EncodedByte)
		{
			return Strings.Chr(EncodedByte);
		}
		string Encode(Stream StreamToEncode, string Filename, string TmpFolder)
		{
			string TmpString = "";
			// The encoded text goes through a fixed-name file in TmpFolder, which is read back
			// whole and then deleted.
			string tmpOut = Path.Combine(TmpFolder, "tmp.dat");
			EncodeInternal(StreamToEncode, Filename, tmpOut);
			//Get Temp Encoded String 
			var reader = new StreamReader(tmpOut, Encoding.Default, true, _Buffer_size);
			TmpString = reader.ReadToEnd();
			reader.Close();
			reader.Dispose();
			File.Delete(tmpOut);
			return TmpString;
		}

		public void EncodeToFile(string FilenameToEncode, string OutputFilename)
		{
			using (FileStream fs = new FileStream(FilenameToEncode, FileMode.Open, FileAccess.Read))
				EncodeInternal(fs, FilenameToEncode, OutputFilename);
		}

		public string EncodeToString(string FilenameToEncode, string TmpFolder)
		{
			string output;
			using (FileStream fs = new FileStream(FilenameToEncode, FileMode.Open, FileAccess.Read))
				output = Encode(fs, FilenameToEncode, TmpFolder);
			return output;
		}

		void EncodeInternal(Stream StreamToEncode, string Filename, string OutputFilename)
		{
			try {
				int BufferLength, NumOperations, i, ByteWritten;
				byte[] Buffer, LastBuffer, UUBuffer;
				BinaryReader BinR;
				BinaryWriter BinW;
				Encoding defaultEncoding;

				//carica il file in un buffer di 45 byte alla volta e lo scrive in UUEncode
				NumOperations = (int)(StreamToEncode.Length / BlockSize);
				//Apre il file da convertire e quello finale
				BinR = new BinaryReader(StreamToEncode);
				BinW = new BinaryWriter(new FileStream(OutputFilename, FileMode.Create, FileAccess.Write), Encoding.Default);
				//header operation
				BinW.Write(
				("begin 644 " + Path.GetFileName(Filename) + "\n").ToCharArray());

				//close header operation
				defaultEncoding = Encoding.Default;
				Buffer = new byte[BlockSize];
				ByteWritten = 0;

				//read buffer, encode it and write to smb
				for (i = 1; i <= NumOperations; i++) {
					BinR.Read(Buffer, 0, BlockSize);
					ByteWritten += BlockSize;
					//encode lentgth char
					BinW.Write(EncodeLineLengthByte(BlockSize));
					//encode
					UUBuffer = UUEncodeByteArray(Buffer);
					//make readable
					BinW.Write(UUBuffer);

					BinW.Write(defaultEncoding.GetBytes("\n"));

					Progress?.Invoke((int)StreamToEncode.Position, (int)StreamToEncode.Length, EventOperation.Encode);
				}

				BufferLength = (int)(StreamToEncode.Length - ByteWritten);
				LastBuffer = new byte[BufferLength];

				//last read and encode if required
				if (StreamToEncode.Length % BlockSize > 0L) {
					BinR.Read(LastBuffer, 0, BufferLength);
					// The length character holds the true tail size, so a decoder discards the
					// zero padding that UUEncodeByteArray adds.
					BinW.Write(EncodeLineLengthByte((short)BufferLength));
					BinW.Write(UUEncodeByteArray(LastBuffer));
					BinW.Write(defaultEncoding.GetBytes("\n"));
				}

				byte[] nextLine2 = defaultEncoding.GetBytes("\n");
				// A zero-length line followed by "end" closes the encoded body.
				BinW.Write(EncodeLineLengthByte(0));
				BinW.Write(nextLine2);

				//close file enconding operation
				BinW.Write("end".ToCharArray());
				//Chiude i file
				BinW.Write(nextLine2);
				BinW.Close();
			} catch (Exception) {
				throw;
			}
		}

		void Encode(byte[] BinaryDataToEncode, string Filename, string OutputFilename)
		{
			MemoryStream ms = new MemoryStream(BinaryDataToEncode);
			EncodeInternal(ms, Filename, OutputFilename);
			ms.Close();
		}

		public string Decode(char[] CharsToDecode, string OutputPath)
		{
			MemoryStream ms = new MemoryStream(Encoding.Default.GetBytes(CharsToDecode));
			string ret = Decode(ms, OutputPath);
			ms.Close();
			return ret;
		}

		public string Decode(Stream StreamToDecode, string OutputPath)
		{
			byte[] Buffer;
			char[] CharBuffer;
			byte[] EncodedBuffer;
			StreamReader SR;
			BinaryWriter BW = default(BinaryWriter);
			string filename;
			string ReadLine;
			Encoding defaultEncoding = Encoding.Default;

			//Apre il file da convertire
			SR = new StreamReader(StreamToDecode, defaultEncoding, true, _Buffer_size);

			//Controlla l'intestazione
			filename = "";
			ReadLine = SR.ReadLine();

			if (ReadLine == null) {
				Console.Write("line error");
			}

			// The "begin" header must be the first line. Any other line while BW is still null
			// falls to the break, and an empty string is returned.
			while (ReadLine != null) {
				if (ReadLine.StartsWith("begin ")) {
					// The name starts after the second space ("begin 644 name"). Substring runs to
					// the end of the line, so spaces inside the name are kept.
					int index = ReadLine.IndexOf(" ");
					index = ReadLine.IndexOf(" ", index + 1);
					// Both paths go through GetFullPath, so ".." segments in the header name are
					// resolved before the check. The trailing separator on outputFolder stops a
					// sibling folder such as "out2" from passing as a prefix of "out".
					string outputFolder = Path.GetFullPath(OutputPath + "\\");
					filename = Path.GetFullPath(OutputPath + "\\" + ReadLine.Substring(index + 1).Trim());
					if (!filename.StartsWith(outputFolder, StringComparison.OrdinalIgnoreCase)) {
						throw new InvalidDataException("The file name in the header is outside the output folder.");
					}
					BW = new BinaryWriter(new FileStream(filename, FileMode.Create, FileAccess.Write), Encoding.Default);
				} else if (ReadLine != "end" & BW != null) {
					//legge il primo char per il numero di byte da decodificare
					int EncodedStringLength = Strings.Asc(ReadLine.Substring(0, 1));

					//se il numero di byte e' 0 => non ci sono caratteri da leggere
					if (EncodedStringLength != 96) {
						//converte la stringa in array di carattere
						CharBuffer = ReadLine.Substring(1, ReadLine.Length - 1).ToCharArray();
						EncodedBuffer = Encoding.ASCII.GetBytes(CharBuffer);
						Buffer = UUDecodeBytesArray(EncodedBuffer, EncodedStringLength - 32);
						BW.Write(Buffer);
					}
				} else {
					break;
				}

				ReadLine = SR.ReadLine();

				// Position follows the StreamReader's buffered reads rather than the lines
				// consumed, so progress advances in chunks of up to _Buffer_size.
				Progress?.Invoke((int)StreamToDecode.Position, (int)StreamToDecode.Length, EventOperation.Decode);
			}
			//chiude il file
			if (BW != null) {
				BW.Close();
			}

			return filename;
		}

		public string Decode(string FilenameToDecode, string OutputPath)
		{
			FileStream fs = new FileStream(FilenameToDecode, FileMode.Open, FileAccess.Read);
			string ret = Decode(fs, OutputPath);
			fs.Close();
			return ret;
		}
	}
}
