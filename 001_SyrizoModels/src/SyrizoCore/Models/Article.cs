/*
 * Describes a priced article with its codes, unit, phase and optional order. Color holds an rgb()
 * string that defaults to white.
 */
using System.ComponentModel.DataAnnotations;

namespace SyrizoCore.Models 
{ 
public class Article
{
    [Key]
    public int ID { get; set; }
    public string SapCode { get; set; }            // SKK8035341
    public string ArticleId { get; set; }          // VPMM_ALFA_8_FIBERAID_S_SKR-USZ
    public string Description { get; set; }
    public string MeasurementUnit { get; set; }    // Τεμ / Μέτρα
    public decimal UnitPrice { get; set; }

    public Phase Phase { get; set; }
    public string Color { get; set; } = "rgb(255,255,255)";

    public int? Order { get; set; }

}
}
