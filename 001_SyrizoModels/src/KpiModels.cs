/*
 * Shapes the data a KPI dashboard displays: headline project figures plus lists of per-status,
 * per-constructor, per-user, monthly, per-city and per-priority statistics. The lists start empty
 * rather than null, so consumers can iterate them before anything fills them.
 */
namespace Syrizo.Models
{
    public class KpiDashboardData
    {
        public int ActiveProjectsCount { get; set; }
        public int CompletedInPeriodCount { get; set; }
        public double AvgCompletionDays { get; set; }
        public double CancellationRatePercent { get; set; }

        public List<StatusDurationStat> StatusDurations { get; set; } = [];
        public List<ConstructorPerformanceStat> ConstructorPerformance { get; set; } = [];
        public List<UserActivityStat> UserActivity { get; set; } = [];
        public List<MonthlyTrendPoint> MonthlyTrend { get; set; } = [];
        public List<CityCountStat> CityDistribution { get; set; } = [];
        /// <summary>
        /// Unlike the other lists, this holds full Project entities instead of summary statistics.
        /// </summary>
        public List<Project> OverdueProjects { get; set; } = [];
        public List<PriorityStat> PriorityBreakdown { get; set; } = [];
    }

    public class StatusDurationStat
    {
        public int StatusId { get; set; }
        public string StatusName { get; set; } = "";
        /// <summary>
        /// A double, so fractional day averages are kept rather than rounded.
        /// </summary>
        public double AvgDays { get; set; }
    }

    public class ConstructorPerformanceStat
    {
        public string ConstructorName { get; set; } = "";
        public int CompletedCount { get; set; }
        public double AvgCompletionDays { get; set; }
    }

    public class UserActivityStat
    {
        public string UserName { get; set; } = "";
        public int StatusChangesCount { get; set; }
        public int CompletedCount { get; set; }
    }

    public class MonthlyTrendPoint
    {
        public DateTime Month { get; set; }
        /// <summary>
        /// Computed from Month using the current culture, giving an abbreviated month name and a
        /// two-digit year; the day and time are ignored.
        /// </summary>
        public string MonthLabel => Month.ToString("MMM yy");
        public int ReceivedCount { get; set; }
        public int CompletedCount { get; set; }
        public int CanceledCount { get; set; }
    }

    public class CityCountStat
    {
        public string City { get; set; } = "";
        public int Count { get; set; }
    }

    public class PriorityStat
    {
        public string Priority { get; set; } = "";
        public int Count { get; set; }
        public double AvgCompletionDays { get; set; }
    }
}
