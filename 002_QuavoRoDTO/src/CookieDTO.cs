namespace QuavoRo.DTO
{
    /// <summary>
    /// Cookie to set in a web view before a page loads.
    /// </summary>
    public class CookieDTO
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string Domain { get; set; }
    }
}
