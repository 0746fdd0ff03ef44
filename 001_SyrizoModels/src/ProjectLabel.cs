/*
 * Holds only its own key and a Label navigation property.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Syrizo.Models { 
public class ProjectLabel
{
    [Key]
    public int ID { get; set; }
    public virtual Label Label { get; set; }
}
}
