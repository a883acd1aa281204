using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace calravia.common.utils
{
    /// <summary>
    /// Extra files: a password zip of a folder's files with a descriptor (extra.xml) at its root.
    /// </summary>
    public static class ExtraFileManager
    {
        public const string DescriptorName = "extra.xml";

        /// <summary>Zips srcFolder (with its subfolders) and the descriptor of info, written in
        /// tmpFolder, into outFolder; returns the zip's full path.</summary>
        public static string BuildExtraFile(string outFolder, string srcFolder, string tmpFolder, string pwd, ExtraXmlInfo info)
        {
            string descriptor = Path.Combine(tmpFolder, DescriptorName);
            new XElement("extra",
                new XElement("id", info.Id), new XElement("dir", info.Dir), new XElement("name", info.Name),
                new XElement("type", info.Type), new XElement("ver", info.Ver),
                new XElement("sw_name", info.SwName), new XElement("sw_ver", info.SwVer)).Save(descriptor);

            List<MyZipEntry> entries = new List<MyZipEntry> { new MyZipEntry(descriptor, "") };
            foreach (string file in Directory.GetFiles(srcFolder, "*", SearchOption.AllDirectories))
                entries.Add(new MyZipEntry(file, Path.GetDirectoryName(file).Substring(srcFolder.TrimEnd(Path.DirectorySeparatorChar).Length).TrimStart(Path.DirectorySeparatorChar)));

            string zipPath = Path.Combine(outFolder, string.Format("{0}_{1}.zip", info.Type, info.Dir));
            BTUtil.Zip(zipPath, pwd, entries);
            return zipPath;
        }

        public static ExtraXmlInfo ReadDescriptor(string path)
        {
            XElement root = XElement.Load(path);
            return new ExtraXmlInfo
            {
                Id = (string)root.Element("id"), Dir = (string)root.Element("dir"), Name = (string)root.Element("name"),
                Type = (string)root.Element("type"), Ver = (string)root.Element("ver"),
                SwName = (string)root.Element("sw_name"), SwVer = (string)root.Element("sw_ver")
            };
        }
    }
}
