using System.ComponentModel.DataAnnotations;

namespace Syrizo.Models
{
    /// <summary>Photo categories; the Display name is the gallery's title.</summary>
    public enum ProjectImageType
    {
        [Display(Name = "Αυτοψία")] Autopsy,
        [Display(Name = "Καμπίνα")] Cabin,
        [Display(Name = "BEP")] Bep,
        [Display(Name = "Floor Box")] FloorBox,
        [Display(Name = "Κατασκευή")] Construction,
        [Display(Name = "Μετρήσεις OTDR")] Otdr,
        [Display(Name = "Λοιπές")] Other
    }

    public enum FloorType { FbIn, FbOut }

    public enum FloorBoxType { FloorBoxType2, FloorBoxType4, FloorBoxType8 }

    public enum FailureReviewState { Pending, Accepted, Rejected }

    public enum FailureMailKind { Initial, Reminder, Update, Resolution, Reopen, NewIncident, ClosurePending, Ignored, Info }

    public class CustomerContact
    {
        [Key]
        public int ID { get; set; }
        public string? Mobile { get; set; }
        public string? Phone { get; set; }
    }

    /// <summary>A photo sent by the app; the server stores it under the project's SR.</summary>
    public class UploadImageFileType
    {
        public string SrProject { get; set; }
        public string FileName { get; set; }
        public byte[] File { get; set; }
        public ProjectImageType Type { get; set; }
    }

    /// <summary>A floors workbook (.xlsx) sent by the app for the project with that SR.</summary>
    public class UploadExcelFloorsFileType
    {
        public string SrProject { get; set; }
        public string FileName { get; set; }
        public byte[] File { get; set; }
    }
}
