/*
 * Bundles an uploaded form file with an SrProject value and an image type.
 */
using Microsoft.AspNetCore.Http;

namespace Syrizo.Models {
public class UploadFileType
{
    public string SrProject { get; set; }
    public IFormFile File { get; set; }
    public ProjectImageType Type { get; set; }
}
}
