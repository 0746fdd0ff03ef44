/*
 * Records one processed fault e-mail, its classified kind, an optional link to a project failure
 * and the handling decision taken on it. Kind and IsHandled together drive NeedsAttention, and
 * Kind alone picks the Greek display label. Both computed properties are left out of the database
 * mapping.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Syrizo.Models
{
    /// <summary>
    /// Αρχείο .msg από e-mail βλάβης.
    /// </summary>
    public class FailureMail
    {
        [Key]
        public int ID { get; set; }

        public string MailKey { get; set; } = "";

        public string MessageId { get; set; } = "";

        public string FaultKey { get; set; } = "";

        public string Subject { get; set; } = "";
        public string SenderEmail { get; set; } = "";
        public DateTime ReceivedDate { get; set; }

        public FailureMailKind Kind { get; set; }

        /// <summary>
        /// Nullable, so a mail can be stored without any linked failure.
        /// </summary>
        public int? FailureID { get; set; }
        public virtual ProjectFailure? Failure { get; set; }

        /// <summary>Κείμενο που χτίστηκε για το "Τι άλλαξε".</summary>
        public string UpdateSummary { get; set; } = "";

        /// <summary>JSON array με τα ονόματα των πεδίων που άλλαξαν.</summary>
        public string ChangedFieldsJson { get; set; } = "";

        public string PayloadJson { get; set; } = "";
        public string RawFile { get; set; } = "";
        /// <summary>
        /// Set from the local clock, not UTC, when the object is created, unless it is assigned
        /// afterwards.
        /// </summary>
        public DateTime ProcessedAt { get; set; } = DateTime.Now;

        /// <summary>
        /// Setting this to true removes the mail from NeedsAttention whatever its kind.
        /// </summary>
        public bool IsHandled { get; set; }
        public DateTime? HandledAt { get; set; }
        public string HandledBy { get; set; } = "";
        public string HandledAction { get; set; } = "";

        /// <summary>Εκκρεμεί ακόμα όσο δεν έχει βγει απόφαση από κάποιον — Reminder/Ignored/ήδη
        /// χειρισμένα δεν ζητούν απόφαση.</summary>
        [NotMapped]
        public bool NeedsAttention => !IsHandled
            && Kind != FailureMailKind.Reminder
            && Kind != FailureMailKind.Ignored
            && Kind != FailureMailKind.Info;

        /// <summary>
        /// Kinds without a case, including Ignored and Info, fall to the default label.
        /// </summary>
        [NotMapped]
        public string KindLabel => Kind switch
        {
            FailureMailKind.Initial => "Νέα βλάβη",
            FailureMailKind.Reminder => "Υπενθύμιση",
            FailureMailKind.Update => "Νέα πληροφορία",
            FailureMailKind.Resolution => "Επιβεβαίωση κλεισίματος",
            FailureMailKind.Reopen => "Πιθανή επαναφορά",
            FailureMailKind.NewIncident => "Νέο περιστατικό",
            FailureMailKind.ClosurePending => "Εκκρεμεί το RESOLVED",
            _ => "Χωρίς ενέργεια",
        };
    }
}
