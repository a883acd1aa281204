namespace calravia.common.utils
{
    /// <summary>The descriptor of an extra file set (e-mail files and the like).</summary>
    public class ExtraXmlInfo
    {
        public string Id { get; set; }
        public string Dir { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Ver { get; set; }
        public string Ver_V { get; set; }
        public string Ver_R { get; set; }
        public string Ver_B { get; set; }
        public string SwName { get; set; }
        public string SwVer { get; set; }
    }
}
