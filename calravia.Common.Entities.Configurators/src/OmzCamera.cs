namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// A camera of an Omz page; Address is its URL.
    /// </summary>
    public class OmzCamera : WebPageItem
    {
        public OmzCamera(string description) : base(description)
        {
            Address = string.Empty;
        }

        public string Address { get; set; }
    }
}
