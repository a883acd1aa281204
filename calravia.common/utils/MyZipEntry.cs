namespace calravia.common.utils
{
    /// <summary>A file to put in a zip: its path on disk and the folder it goes to inside the
    /// archive ("" = the root).</summary>
    public class MyZipEntry
    {
        public MyZipEntry(string sourceFile, string pathInZip)
        {
            SourceFile = sourceFile;
            PathInZip = pathInZip;
        }

        public string SourceFile { get; set; }

        public string PathInZip { get; set; }
    }
}
