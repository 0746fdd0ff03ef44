// Reads model objects as JSON from standard input and prints the values the models compute.
// Every key is optional:
// {"previews":[ExcelImportFilePreview], "mails":[FailureMail], "failures":[ProjectFailure],
//  "statuses":[Status], "files":[ProjectFile], "cabins":[Cabin], "trend":[MonthlyTrendPoint]}
using System.Text.Json;
using System.Text.Json.Serialization;
using Syrizo.Models;

var options = new JsonSerializerOptions(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } };
var input = JsonSerializer.Deserialize<Input>(Console.In.ReadToEnd(), options) ?? new Input();

foreach (var p in input.Previews ?? [])
    Console.WriteLine($"preview {p.FileName}: CanImport={p.CanImport} articles found/create={p.ArticlesFoundCount}/{p.ArticlesCreateCount} products found/create={p.ProductsFoundCount}/{p.ProductsCreateCount}");
foreach (var m in input.Mails ?? [])
    Console.WriteLine($"mail {m.ID}: {m.KindLabel}, NeedsAttention={m.NeedsAttention}");
foreach (var f in input.Failures ?? [])
    Console.WriteLine($"failure {f.ID}: {f.CategoryLabel}, IsOpen={f.IsOpen}");
foreach (var s in input.Statuses ?? [])
    Console.WriteLine($"status {s.ID}: DelayColor={s.DelayColor.Name} (A={s.DelayColor.A} R={s.DelayColor.R} G={s.DelayColor.G} B={s.DelayColor.B})");
foreach (var f in input.Files ?? [])
    Console.WriteLine($"file {f.ID}: {(f.Path == null ? "(no path)" : f.DonwloadPath)}");
foreach (var c in input.Cabins ?? [])
    Console.WriteLine($"cabin {c.ID}: {c.AddressWithLongitudeLatitude}");
foreach (var t in input.Trend ?? [])
    Console.WriteLine($"month {t.MonthLabel}: received={t.ReceivedCount} completed={t.CompletedCount} canceled={t.CanceledCount}");

class Input
{
    public List<ExcelImportFilePreview>? Previews { get; set; }
    public List<FailureMail>? Mails { get; set; }
    public List<ProjectFailure>? Failures { get; set; }
    public List<Status>? Statuses { get; set; }
    public List<ProjectFile>? Files { get; set; }
    public List<Cabin>? Cabins { get; set; }
    public List<MonthlyTrendPoint>? Trend { get; set; }
}
