namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// Base of every item shown on a web page: it holds the description the grids edit.
    /// </summary>
    public class WebPageItem
    {
        public WebPageItem(string description)
        {
            Description = description;
        }

        public string Description { get; set; }
    }
}
