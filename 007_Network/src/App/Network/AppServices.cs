namespace App.Network
{
    internal static class AppServices
    {
        public static FileService FileService
        {
            get
            {
                return AppServices.fileService;
            }
        }

        public static DialogService GetDialogService()
        {
            return AppServices.dialogService;
        }

        public static NavigationService NavigationService
        {
            get
            {
                return AppServices.navigationService;
            }
        }

        public static LogService LogService
        {
            get
            {
                return AppServices.logService;
            }
        }

        public static ClipboardService GetClipboardService()
        {
            return AppServices.clipboardService;
        }

        public static TimerService GetTimerService()
        {
            return AppServices.timerService;
        }

        public static ThemeService GetThemeService()
        {
            return AppServices.themeService;
        }

        public static ProfileService GetProfileService()
        {
            return AppServices.profileService;
        }

        public static NetworkService GetNetworkService()
        {
            return AppServices.networkService;
        }

        public static CacheService GetCacheService()
        {
            return AppServices.cacheService;
        }

        public static ValidationService GetValidationService()
        {
            return AppServices.validationService;
        }

        public static ConfigService GetConfigService()
        {
            return AppServices.configService;
        }

        private static readonly FileService fileService = new FileService();

        private static readonly DialogService dialogService = new DialogService();

        private static readonly NavigationService navigationService = new NavigationService();

        private static readonly LogService logService = new LogService();

        private static readonly ClipboardService clipboardService = new ClipboardService();

        private static readonly TimerService timerService = new TimerService();

        private static readonly ThemeService themeService = new ThemeService();

        private static readonly ProfileService profileService = new ProfileService();

        private static readonly NetworkService networkService = new NetworkService();

        private static readonly CacheService cacheService = new CacheService();

        private static readonly ValidationService validationService = new ValidationService();

        private static readonly ConfigService configService = new ConfigService();
    }
}
