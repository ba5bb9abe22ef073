/*
 * Two data holders: a single category entry with an icon and a child flag, and a titled widget
 * that groups such entries with a switch for showing their names.
 */
using System.Collections.Generic;

namespace QuavoRo.DTO
{    
    public class CategoryIconDTO
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public bool HasChild { get; set; }
        public string Icon { get; set; }
    }

    public class CategoryIconWidgetDTO
    {
        public string Title { get; set; }

        public List<CategoryIconDTO> CategoryIconList { get; set; }

        public bool ShowCategoriesNames { get; set; }
    }
}
