/*
 * Describes a priced job entry with optional description and article text.
 */
using System.ComponentModel.DataAnnotations;

namespace Syrizo.Models
{
    public class Job
    {
        [Key]
        public int ID { get; set; }
        public string? Description { get; set; }
        public string? Article { get; set; }
        public decimal Price { get; set; }
    }
}
