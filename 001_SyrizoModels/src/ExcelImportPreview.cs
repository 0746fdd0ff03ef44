/*
 * Holds what an Excel import would do before it runs and what it did afterwards. A file preview
 * gathers the parsed article and product rows, each marked as already in the database or
 * creatable, along with parse errors and warnings. From these it works out whether the import may
 * proceed and how many rows fall in each group. The result type carries success, messages and
 * per-category counters for articles and products.
 */
namespace Syrizo.Models
{
    /// <summary>
    /// Preview of an Excel file before import — shows what was parsed and what will happen in DB
    /// </summary>
    public class ExcelImportFilePreview
    {
        public string FileName { get; set; } = "";
        public string SrNumber { get; set; } = "";
        public bool ProjectFound { get; set; }
        public int ProjectId { get; set; }
        public string ProjectName { get; set; } = "";

        public List<ExcelArticlePreview> Articles { get; set; } = [];
        public List<ExcelProductPreview> Products { get; set; } = [];
        public List<string> ParseErrors { get; set; } = [];
        public List<string> Warnings { get; set; } = [];

        /// <summary>
        /// Warnings never block an import, but any parse error or a missing project does. Otherwise
        /// one usable row is enough, for example a single creatable product with a KAY while every
        /// article lacks both codes.
        /// </summary>
        public bool CanImport => ProjectFound && !ParseErrors.Any() &&
                                  (Articles.Any(a => a.FoundInDb || a.CanCreate) || Products.Any(p => p.FoundInDb || p.CanCreate));

        /// <summary>
        /// Found and create counts never overlap, since CanCreate requires FoundInDb to be false.
        /// Rows that are neither found nor creatable appear in neither count.
        /// </summary>
        public int ArticlesFoundCount => Articles.Count(a => a.FoundInDb);
        public int ArticlesCreateCount => Articles.Count(a => a.CanCreate);
        public int ProductsFoundCount => Products.Count(p => p.FoundInDb);
        public int ProductsCreateCount => Products.Count(p => p.CanCreate);
    }

    public class ExcelArticlePreview
    {
        public string SapCode { get; set; } = "";
        public decimal UnitPrice { get; set; }
        public decimal Quantity { get; set; }
        public string ArticleId { get; set; } = "";
        public string Description { get; set; } = "";
        public string MeasurementUnit { get; set; } = "";
        public bool FoundInDb { get; set; }
        public int ArticleDbId { get; set; }
        public string DbDescription { get; set; } = "";

        /// <summary>
        /// An article missing from the database is creatable when it has either a SAP code or an
        /// article id; empty strings count as missing.
        /// </summary>
        public bool CanCreate => !FoundInDb && (!string.IsNullOrEmpty(SapCode) || !string.IsNullOrEmpty(ArticleId));
    }

    public class ExcelProductPreview
    {
        public string KAY { get; set; } = "";
        public string Description { get; set; } = "";
        public string MeasurementUnit { get; set; } = "";
        public decimal Quantity { get; set; }
        public bool FoundInDb { get; set; }
        public int ProductDbId { get; set; }
        public string DbDescription { get; set; } = "";

        public bool CanCreate => !FoundInDb && !string.IsNullOrEmpty(KAY);
    }

    /// <summary>
    /// Result after actually performing the import
    /// </summary>
    public class ExcelImportResult
    {
        public bool Success { get; set; }
        public string FileName { get; set; } = "";
        public string SrNumber { get; set; } = "";
        public List<string> ErrorMessages { get; set; } = [];
        public List<string> WarningMessages { get; set; } = [];

        public int ArticlesUpdated { get; set; }
        public int ArticlesAdded { get; set; }
        public int ArticlesCreated { get; set; }
        public int ArticlesNotFound { get; set; }

        public int ProductsUpdated { get; set; }
        public int ProductsAdded { get; set; }
        public int ProductsCreated { get; set; }
        public int ProductsNotFound { get; set; }
    }
}
