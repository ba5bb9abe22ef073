using QuavoRo.DTO;

namespace QuavoRo
{
    /// <summary>
    /// A row of the side menu: a root category under its title.
    /// </summary>
    public class MasterPageItem
    {
        public string Title { get; set; }

        public CategoryDTO Category { get; set; }
    }
}
