/*
 * Stores a constructor's name, discount percentage and a ViewBalader flag.
 */
namespace Syrizo.Models
{
    public class Constructor
    {
        public int ID { get; set; }

        public string? Name { get; set; }

        public decimal DiscountPercentage { get; set; }
        public bool ViewBalader { get; set; }

    }
}
