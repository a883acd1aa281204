/*
 * Exercises the QuotedPrintable, UUEncode and Yenc codecs on a fixed 1000-byte pattern, checking
 * round trips, line layout, part splitting, CRC reporting and error cases. Each test instance gets
 * its own temporary folder, which holds an "out" subfolder and data.bin with the pattern, and
 * Dispose removes the whole tree. Several tests first fill a target file with 5000 'x' characters.
 * Those round trips then pass only if the longer old content is fully replaced.
 */
using System;
using System.IO;
using System.Linq;
using TextCodec;
using Xunit;

namespace calravia.tests
{
    public class TextCodecTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so every instance gets a folder of
        /// its own.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "codec" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The value is i * 7 mod 256. Because 7 is odd, the first 256 values hit every byte
        /// exactly once. For example, i = 37 gives 259 % 256 = 3.
        /// </summary>
        private readonly byte[] _data = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7 % 256)).ToArray();

        public TextCodecTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "out"));
            File.WriteAllBytes(Path.Combine(_dir, "data.bin"), _data);
        }

        public void Dispose()
        {
            // The delete is recursive, so files written under "out" go with the folder.
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void QuotedPrintableRoundTripsTextAndEscapesSpecialCharacters()
        {
            var qp = new QuotedPrintable();
            // The input covers an equals sign, a tab, a non-ASCII letter and a CRLF line break.
            string text = "a=b\tc\u00e9\r\nline two";
            string encoded = qp.Encode(text.ToCharArray());
            Assert.Contains("=3D", encoded);
            Assert.Contains("=09", encoded);
            // The expected decode carries one extra trailing CRLF beyond the input.
            Assert.Equal(text + "\r\n", qp.Decode(encoded.ToCharArray()));
        }

        [Fact]
        public void UUEncodeRoundTripsAFileAndOverwritesALongerOutput()
        {
            var uu = new UUEncode();
            string encodedFile = Path.Combine(_dir, "data.uue");
            // The target file starts longer than the encoding will be.
            File.WriteAllText(encodedFile, new string('x', 5000));
            uu.EncodeToFile(Path.Combine(_dir, "data.bin"), encodedFile);
            string encoded = File.ReadAllText(encodedFile);
            Assert.StartsWith("begin 644 data.bin\n", encoded);
            // The data ends with a backtick line, which is a zero-length line, followed by "end".
            Assert.EndsWith("`\nend\n", encoded);
            File.WriteAllText(Path.Combine(_dir, "out", "data.bin"), new string('x', 5000));
            // Decode returns the path of the file it wrote, which is the pre-filled one in "out".
            string decoded = uu.Decode(encodedFile, Path.Combine(_dir, "out"));
            Assert.Equal(_data, File.ReadAllBytes(decoded));
        }

        [Fact]
        public void UUEncodeReportsAnOutputItCannotCreate()
        {
            // The "none" folder does not exist. ThrowsAny also accepts subclasses such as
            // DirectoryNotFoundException.
            Assert.ThrowsAny<IOException>(() => new UUEncode().EncodeToFile(Path.Combine(_dir, "data.bin"), Path.Combine(_dir, "none", "data.uue")));
        }

        [Fact]
        public void UUEncodeTailLineHasNoExtraPadding()
        {
            File.WriteAllBytes(Path.Combine(_dir, "48.bin"), new byte[48]);
            string encodedFile = Path.Combine(_dir, "48.uue");
            new UUEncode().EncodeToFile(Path.Combine(_dir, "48.bin"), encodedFile);
            // Index 2 is the second data line. With 45 bytes per uuencoded line, it holds the last
            // 3 bytes: one length character plus 4 encoded characters gives 5.
            string tail = File.ReadAllText(encodedFile).Split('\n')[2];
            Assert.Equal(5, tail.Length);
        }

        [Fact]
        public void UUDecodeRefusesANameOutsideTheOutputFolder()
        {
            var uu = new UUEncode();
            // The name in the begin line would resolve above the output folder, so decoding must
            // throw instead of writing it.
            Assert.Throws<InvalidDataException>(() => uu.Decode("begin 644 ../evil.bin\n`\nend\n".ToCharArray(), Path.Combine(_dir, "out")));
        }

        [Fact]
        public void YencRoundTripsInPartsWithCrcChecks()
        {
            var yenc = new Yenc();
            // This pre-filled file has the name of the third part, so encoding must overwrite it.
            File.WriteAllText(Path.Combine(_dir, "data.bin.part2.yenc"), new string('x', 5000));
            yenc.Encode(Path.Combine(_dir, "data.bin"), 128, _dir, 3);
            // Part file names are numbered from 0.
            string[] parts = Enumerable.Range(0, 3).Select(i => Path.Combine(_dir, "data.bin.part" + i + ".yenc")).ToArray();
            Yenc.DecodedFile[] decoded = yenc.Decode(parts, Path.Combine(_dir, "out"));
            Assert.True(decoded[0].IsCRCOK);
            Assert.True(decoded[0].IsSizeOK);
            // Every per-part CRC flag must be true.
            Assert.All(decoded[0].PartsCRCOK.Values.Cast<bool>(), Assert.True);
            Assert.Equal(_data, File.ReadAllBytes(Path.Combine(_dir, "out", "data.bin")));
            byte[] five = _data.Take(5).ToArray();
            string[] fives = yenc.Encode(five, "five.bin", 128, 4);
            // Five bytes in four parts leave the remainder to the last part: bytes 4 and 5, in
            // yEnc's 1-based offsets.
            Assert.Contains("=ypart begin=4 end=5", fives[3]);
            // Asking for part 4 alone must give the same text as the fourth entry of the full set.
            Assert.Equal(fives[3], yenc.Encode(five, "five.bin", 128, 4, 4));
            yenc.Encode(five, "five.bin", 128, _dir, 4);
            // When written to a folder, that same part is named with index 3.
            Assert.Equal(fives[3], File.ReadAllText(Path.Combine(_dir, "five.bin.part3.yenc")));
            Assert.True(yenc.Decode(fives, Path.Combine(_dir, "out"), 0)[0].IsCRCOK);
        }

        [Fact]
        public void YencDecodesTextThenAPartThenAWholeFileInOneStream()
        {
            var yenc = new Yenc();
            // One string carries header text, the second part of a two-part a.bin, then a whole
            // b.bin. The decoder must skip past the text and the lone part to reach b.bin.
            yenc.Decode("Subject: data\r\n\r\n" + yenc.Encode(_data, "a.bin", 128, 2)[1] + "\r\n" + yenc.Encode(_data, "b.bin", 128)[0], Path.Combine(_dir, "out"), 0);
            Assert.Equal(_data, File.ReadAllBytes(Path.Combine(_dir, "out", "b.bin")));
        }

        [Fact]
        public void YencReportsACrcMismatch()
        {
            var yenc = new Yenc();
            string encoded = yenc.Encode(_data, "data.bin", 128)[0];
            // Only the stored checksum is zeroed. The data stays intact, so the size check still
            // passes.
            string damaged = System.Text.RegularExpressions.Regex.Replace(encoded, "crc32=[0-9A-F]{8}", "crc32=00000000");
            Yenc.DecodedFile[] decoded = yenc.Decode(damaged, Path.Combine(_dir, "out"), 0);
            Assert.False(decoded[0].IsCRCOK);
            Assert.True(decoded[0].IsSizeOK);
        }
    }
}
