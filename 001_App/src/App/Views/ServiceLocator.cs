/*
 * Hands out one shared instance each of a directory service, an account service and a flags
 * converter. Each is created on first access and returned unchanged afterwards, since nothing
 * resets the static fields.
 */
namespace App.Views
{
    internal static class ServiceLocator
    {
        private static DirectoryService primaryService;
        private static AccountService secondaryService;
        private static FlagsToEnabledConverter flagsConverter;

        public static DirectoryService PrimaryService
        {
            get
            {
                // A null field means the instance has not been created yet; the first get builds
                // it, and every later get returns that same object.
                if (ServiceLocator.primaryService == null)
                    ServiceLocator.primaryService = new DirectoryService();
                return ServiceLocator.primaryService;
            }
        }

        public static AccountService SecondaryService
        {
            get
            {
                if (ServiceLocator.secondaryService == null)
                    ServiceLocator.secondaryService = new AccountService();
                return ServiceLocator.secondaryService;
            }
        }

        public static FlagsToEnabledConverter FlagsConverter
        {
            get
            {
                if (ServiceLocator.flagsConverter == null)
                    ServiceLocator.flagsConverter = new FlagsToEnabledConverter();
                return ServiceLocator.flagsConverter;
            }
        }
    }
}
