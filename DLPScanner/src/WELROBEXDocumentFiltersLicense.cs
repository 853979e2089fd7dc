namespace DLPScanner
{
    /// <summary>
    /// The document-filter engine's licence key. The key is not part of this code base: none is
    /// held here.
    /// </summary>
    public static class WELROBEXDocumentFiltersLicense
    {
        public const string WELROBEX_LICENSE_KEY = "";
    }
}
