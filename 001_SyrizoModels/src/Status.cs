/*
 * Describes a status with its display colors, reminder settings and delay settings. Colors are
 * stored as ARGB integers, and the Color-typed properties are unmapped and left out of JSON.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Syrizo.Models { 
public class Status
{
    [Key]
    public int ID { get; set; }
    public string Description { get; set; }
    public string Prefix { get; set; }
    [NotMapped]
    [JsonIgnore]
    public System.Drawing.Color Color { get; set; }
    public int ColorInt { get; set; }
    [NotMapped]
    public int Count { get; set; }
    public bool Remind { get; set; }
    public int RemindDays { get; set; }
    public int DelayDays { get; set; }
    public int DelayColorInt { get; set; }
    public string? AuthorizedRoles { get; set; } = "Admin";
    [NotMapped]
    [JsonIgnore]
    public System.Drawing.Color DelayColor
    {
        get
        {
            return System.Drawing.Color.FromArgb(DelayColorInt);
        }
        set
        {
            // ToArgb packs alpha, red, green and blue into one int, so FromArgb in the getter
            // gives back the same color; for example, opaque white is stored as -1.
            DelayColorInt = value.ToArgb();
        }
    }
    public string Icon { get; set; }
    public string Page { get; set; }
    public string ColorString { get; set; }

    /// <summary>
    /// Strips "rgb(" and ")", then splits on commas. A fragment that fails to parse becomes 0, so
    /// "rgb(10,x,30)" gives (10,0,30). A null argument throws.
    /// </summary>
    private System.Drawing.Color GetColor(string color)
    {
        color = color.Replace("rgb(", "").Replace(")", "");
        int[] rgb = color.Split(',').Select(sFragment =>
        {
            int iColorFragment;
            int.TryParse(sFragment, out iColorFragment);
            return iColorFragment;
        }).ToArray();
        // Three parts give an opaque color and four are read as alpha, red, green, blue. Any other
        // count gives Transparent, and parts outside 0–255 make FromArgb throw.
        switch (rgb?.Length)
        {
            case 3:
                return System.Drawing.Color.FromArgb(rgb[0], rgb[1], rgb[2]);
            case 4:
                return System.Drawing.Color.FromArgb(rgb[0], rgb[1], rgb[2], rgb[3]);
            default:
                return System.Drawing.Color.Transparent;
        }
    }
}
}
