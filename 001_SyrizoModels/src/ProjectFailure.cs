using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Syrizo.Models { 
/// <summary>
/// Fault reported by e-mail. ProjectID is nullable, so a failure can be stored with no matched
/// project, as when MatchedBy is NONE.
/// </summary>
public class ProjectFailure 
{
    [Key]
    public int ID { get; set; }

    public int? ProjectID { get; set; }
    public virtual Project? Project { get; set; }

    public FailureReviewState ReviewState { get; set; }
    public string? RejectionReason { get; set; } 
    public string? Category { get; set; }
    public bool IsReminder { get; set; } = false;
    public bool IsThirdPartyProject { get; set; } = false;
    public string? Confidence { get; set; }
    public string? NotesForHuman { get; set; }
    public string? FaultSR { get; set; }

    /// <summary>Κωδικός κτιρίου (AR.ST. 76-3532).</summary>
    public string? BuildingID { get; set; }
    public string? ConstructionSR { get; set; }
    public string? PilotSR { get; set; }
    public string? OtherSRs { get; set; }

    // Address info
    public string? Address { get; set; }
    public string? City { get; set; }
    public string? PostalCode { get; set; }

    // Customer info
    public string? CustomerName { get; set; }
    public string? CustomerPhone { get; set; }

    // SR metadata
    public string? Ttlp { get; set; }
    public string? FaultNote { get; set; }
    public string? ResolutionSubject { get; set; }

    // Timestamps
    public DateTime? Deadline { get; set; }
    public DateTime? OriginalDate { get; set; }
    /// <summary>
    /// Local server time from DateTime.Now, not UTC, so compare it only with other local
    /// timestamps.
    /// </summary>
    public DateTime CreatedDate { get; set; } = DateTime.Now;

    public string? SenderName { get; set; }

    public string? SenderEmail { get; set; }
    public string? MailSubject { get; set; }
    public string? MailMessageId { get; set; }
    public string? RawFile { get; set; }  // e.g. "BIGEUR-...__23007170.eml"

    // Reminder tracking
    public int ReminderCount { get; set; }
    public DateTime? LastReminderDate { get; set; }
    public DateTime? LastMailDate { get; set; }

    // Completion tracking — Fault SRs are only completed when OTE confirms via SR state 802
    public bool IsResolvedByOte { get; set; } = false;
    public DateTime? ClosureConfirmedDate { get; set; }

    // Reopen tracking
    public int ReopenCount { get; set; } = 0;
    public int? ReopenedFromID { get; set; }

    // JSON from OTE API: {"ClosureDate":"...","DoneBy":"...","CompletionRemarks":"...","ProblemDescription":"..."}
    public string? CompletionHistory { get; set; }

    // Diagnostics & review lifecycle fields
    /// <summary>How the project was matched: CODE-76-3532 | SUBJECT | CODE | SUBJECT+ADDR | NONE</summary>
    public string? MatchedBy { get; set; }
    /// <summary>
    /// Stays 0 unless candidates were counted.
    /// </summary>
    public int CandidateCount { get; set; } = 0;
    /// <summary>Status.ID of project before the Rejected flip.</summary>
    public int? StatusBeforeID { get; set; }
    /// <summary>Status.Description of project before the Rejected flip, e.g. "Αποθήκη".</summary>
    public string? StatusBeforeDescription { get; set; }
    /// <summary>When a human reviewed this failure.</summary>
    public DateTime? ReviewedAt { get; set; }
    /// <summary>Who reviewed this failure.</summary>
    public string? ReviewedBy { get; set; }
    public int? ConstructorID { get; set; }
    public virtual Constructor? Constructor { get; set; }
    public string? WorkDone { get; set; }
    /// <summary>
    /// IsOpen checks this flag, not IsResolvedByOte, so setting only IsResolvedByOte leaves an
    /// accepted failure open.
    /// </summary>
    public bool IsCompleted { get; set; } = false;
    public DateTime? CompletedDate { get; set; }
    public string? CompletedByUser { get; set; }

    /// <summary>
    /// Computed and not stored. Only the Accepted review state can be open; once IsCompleted is
    /// set, it stays closed until the flag is cleared.
    /// </summary>
    [NotMapped]
    public bool IsOpen => ReviewState == FailureReviewState.Accepted && !IsCompleted;

    /// <summary>
    /// Category keys must match exactly and are case-sensitive. A null or unknown category, e.g.
    /// "VPU_FAULT", shows as "Άλλο".
    /// </summary>
    [NotMapped]
    public string CategoryLabel => Category switch
    {
        "vpu_fault"  => "Βλάβη VPU",
        "kakotexnia" => "Κακοτεχνία",
        "complaint"  => "Παράπονο",
        _            => "Άλλο"
    };
}
}
