using System.ComponentModel.DataAnnotations;

namespace Syrizo.Models { 
public class ProjectFile 
{
    [Key]
    public int ID { get; set; }
    public virtual Project Project { get; set; }
    public byte[] File { get; set; }
    public string Title { get; set; }
    public virtual Status Status { get; set; }
    public string Base64 { get; set; }
    public string Path { get; set; }
    /// <summary>
    /// Turns the stored Path into a URL path under /SyrizoFiles/ with forward slashes, e.g.
    /// "a\b.pdf" becomes "/SyrizoFiles/a/b.pdf". It throws if Path is null.
    /// </summary>
    public string DonwloadPath
    {
        get
        {
            return "/SyrizoFiles/" + Path.Replace("\\", "/");
        }
    }
}
}
