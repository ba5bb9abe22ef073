/*
 * Defines one custom input field: the CustomFieldType input kind, title, required flag, a RegEx
 * pattern kept as text, and CustomFieldOptionDTO name/value options.
 */
using System.Collections.Generic;

namespace QuavoRo.DTO
{
    public class CustomFieldDTO
    {
        public string ID { get; set; }

        public CustomFieldType CustomFieldType { get; set; }

        public string Title { get; set; }

        public bool IsRequired { get; set; }

        public string RegEx { get; set; }

        public List<CustomFieldOptionDTO> Options { get; set; }
    }
}
