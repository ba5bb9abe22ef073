/*
 * State or province entry with ID, name and abbreviation.
 */
namespace QuavoRo.DTO
{
	public class StateProvinceDTO
	{
        public string ID { get; set; }

        public string Name { get; set; }

        public string Abbreviation { get; set; }
	}
}
