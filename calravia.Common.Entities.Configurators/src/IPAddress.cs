namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// A dotted IPv4 address; it may be empty only when built with canBeEmpty.
    /// </summary>
    public class IPAddress
    {
        private int[] _values;

        public IPAddress(string value, bool canBeEmpty)
        {
            if (canBeEmpty && value.Trim() == string.Empty)
                return;
            string[] parts = value.Split('.');
            SetValues(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]));
        }

        public void SetValues(int first, int second, int third, int fourth)
        {
            _values = new[] { first, second, third, fourth };
        }

        public void SetEmpty()
        {
            _values = null;
        }

        /// <summary>
        /// "192.168.1.24", or "" when empty.
        /// </summary>
        public string GetFormattedValue()
        {
            return _values == null ? string.Empty : string.Join(".", System.Array.ConvertAll(_values, v => v.ToString()));
        }
    }
}
