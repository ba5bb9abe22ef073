/*
 * City or town entry with ID and display name only.
 */
namespace QuavoRo.DTO
{
    public class CityTownDTO
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }
}
