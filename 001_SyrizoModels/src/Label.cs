/*
 * Defines a named label with an optional colour value.
 */
namespace Syrizo.Models
{
    public class Label
    {
        public int ID { get; set; }

        public string? Name { get; set; }

        public string? Color { get; set; }
    }
}
