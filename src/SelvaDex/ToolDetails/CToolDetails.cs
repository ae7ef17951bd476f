namespace SelvaDex.ToolDetails
{
    public class CToolDetails
    {
        /// <summary>
        /// ToolTitle is get-only, while every other member here is a public static field that any
        /// code can reassign.
        /// </summary>
        public static string ToolTitle { get; } = "BelraRa";
        public static int ToolId = 34;
        public static string ToolName = "BelraRa";
        public static int ModuleId = 36;
        public static string ModuleName = "BelraRa";
        public static string Copyright = "Copyright © 2026 Solrevo Private Limited.";
        public static string HomeLink = "https://vendor.example";
        public static string SalesLink = "sales@vendor.example";
        public static string SupportLink = "support@vendor.example";
        public static string BuyNowLink = "https://vendor.example/products/outlook-duplicate-remover/buy-online";
		public static string HomeMainLink = "https://vendor.example/products/outlook-duplicate-remover";
	}
}
