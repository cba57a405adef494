namespace App.Network
{
    internal static class SharedServices
    {
        public static ReportBuilder GetReportBuilder()
        {
            return SharedServices.reportBuilder;
        }

        public static ExportService GetExportService()
        {
            return SharedServices.exportService;
        }

        public static ImportService GetImportService()
        {
            return SharedServices.importService;
        }

        public static SearchService GetSearchService()
        {
            return SharedServices.searchService;
        }

        public static PrintService PrintService
        {
            get
            {
                return SharedServices.printService;
            }
        }

        public static EventBus GetEventBus()
        {
            return SharedServices.eventBus;
        }

        public static ReportService GetReportService()
        {
            return SharedServices.reportService;
        }

        private static readonly ReportBuilder reportBuilder = new ReportBuilder();

        private static readonly ExportService exportService = new ExportService();

        private static readonly ImportService importService = new ImportService();

        private static readonly SearchService searchService = new SearchService();

        private static readonly PrintService printService = new PrintService();

        private static readonly EventBus eventBus = new EventBus();

        private static readonly ReportService reportService = new ReportService();
    }
}
