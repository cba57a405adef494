namespace App
{
    internal static class SharedInstances
    {
        private static readonly ServiceOneModel ServiceOneCache = new ServiceOneModel();
        private static readonly ServiceTwoModel ServiceTwoCache = new ServiceTwoModel();
        private static readonly ServiceThreeModel ServiceThreeCache = new ServiceThreeModel();
        private static readonly ServiceFourModel ServiceFourCache = new ServiceFourModel();
        private static readonly ServiceFiveModel ServiceFiveCache = new ServiceFiveModel();
        private static readonly ServiceSixModel ServiceSixCache = new ServiceSixModel();
        private static readonly ServiceSevenModel ServiceSevenCache = new ServiceSevenModel();
        private static readonly AllTrueVisibilityConverter ServiceEightCache = new AllTrueVisibilityConverter();
        private static readonly ServiceNineModel ServiceNineCache = new ServiceNineModel();
        private static readonly BoolsToVisibilityConverter2 ServiceTenCache = new BoolsToVisibilityConverter2();
        private static readonly BoolsToVisibilityConverter ServiceElevenCache = new BoolsToVisibilityConverter();
        private static readonly OverflowVisibilityConverter ServiceTwelveCache = new OverflowVisibilityConverter();

        public static ServiceOneModel ServiceOne => SharedInstances.ServiceOneCache;
        public static ServiceTwoModel ServiceTwo => SharedInstances.ServiceTwoCache;
        public static ServiceThreeModel ServiceThree => SharedInstances.ServiceThreeCache;
        public static ServiceFourModel GetServiceFour()
        {
            return SharedInstances.ServiceFourCache;
        }

        public static ServiceFiveModel ServiceFive => SharedInstances.ServiceFiveCache;
        public static ServiceSixModel GetServiceSix()
        {
            return SharedInstances.ServiceSixCache;
        }

        public static ServiceSevenModel GetServiceSeven()
        {
            return SharedInstances.ServiceSevenCache;
        }

        public static AllTrueVisibilityConverter ServiceEight => SharedInstances.ServiceEightCache;
        public static ServiceNineModel GetServiceNine()
        {
            return SharedInstances.ServiceNineCache;
        }

        public static BoolsToVisibilityConverter2 ServiceTen => SharedInstances.ServiceTenCache;
        public static BoolsToVisibilityConverter GetServiceEleven()
        {
            return SharedInstances.ServiceElevenCache;
        }

        public static OverflowVisibilityConverter ServiceTwelve => SharedInstances.ServiceTwelveCache;
    }
}
