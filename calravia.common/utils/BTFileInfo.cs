namespace calravia.common.utils
{
    /// <summary>A file to send to or received from the device: where it is, its zip password, and,
    /// for an extra, the descriptor read from it.</summary>
    public class BTFileInfo
    {
        /// <summary>A file still to come: no folder and no name, so that it is not found on disk.</summary>
        public BTFileInfo()
        {
            Folder = Name = string.Empty;
        }

        public BTFileInfo(string folder, string name, string pwd, bool isExtra)
        {
            Folder = folder;
            Name = name;
            Pwd = pwd;
            IsExtra = isExtra;
        }

        public string Folder { get; set; }

        public string Name { get; set; }

        public string Pwd { get; set; }

        public bool IsExtra { get; set; }

        public ExtraXmlInfo ExtraXmlInfo { get; set; }

        public void CreateExtraXMLFileInfo()
        {
            CreateExtraXMLFileInfo(System.IO.Path.GetTempPath());
        }

        /// <summary>Reads the descriptor of this extra file, unpacked into folder.</summary>
        public void CreateExtraXMLFileInfo(string folder)
        {
            string descriptor = BTUtil.UnzipSingleFile(System.IO.Path.Combine(Folder, Name), Pwd, folder, ExtraFileManager.DescriptorName, false, true);
            ExtraXmlInfo = ExtraFileManager.ReadDescriptor(descriptor);
        }
    }
}
