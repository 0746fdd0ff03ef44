using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Syrizo.Models { 
public class ProjectImage 
{
    [Key]
    public int ID { get; set; }
    public string ImageBase64 { get; set; }
    public string FileName { get; set; }
    public string ContentType { get; set; }
    public string Path { get; set; }
    public ProjectImageType Type { get; set; }
    public bool IsCover { get; set; }
    public bool IsSentToFiberProof { get; set; }
    public DateTime? FiberProofSentAt { get; set; }

    /// <summary>GPS latitude from EXIF/XMP GPSInfoDirectory. Null if no GPS tag in the file.</summary>
    public double? Latitude { get; set; }
    /// <summary>
    /// Null under the same rule as Latitude.
    /// </summary>
    public double? Longitude { get; set; }
    /// <summary>EXIF DateTimeOriginal — when the photo was actually taken.</summary>
    public DateTime? CapturedAt { get; set; }
    /// <summary>Server upload moment — fallback when EXIF has no DateTimeOriginal.</summary>
    public DateTime? UploadedAt { get; set; }
    /// <summary>Stamped after a metadata scan (successful or failed) so the per-project
    /// trigger doesn't re-run EXIF parsing + Nominatim calls more than once.</summary>
    public DateTime? MetadataScannedAt { get; set; }

    public string GetPath
    {
        get
        {
            // Throws if Path is null. Backslashes become forward slashes.
            return "/SyrizoFiles/" + Path.Replace("\\", "/");
        }
    }

    /// <summary>
    /// The v parameter carries the row ID, so two rows sharing one Path still get distinct URLs.
    /// </summary>
    [NotMapped]
    public string GetImageUrl
    {
        get
        {
            // The host comes from SYRIZO_SERVER, so other installations load photos from their own server.
            var host = (Environment.GetEnvironmentVariable("SYRIZO_SERVER") ?? "https://www.syrizo.example").TrimEnd('/');
            return $"{host}{GetPath}?v={ID}";
        }
    }

}
}
