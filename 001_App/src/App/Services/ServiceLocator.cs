/*
 * Hands out one shared instance of each of ten service types, building each lazily on first
 * request. Every accessor runs the same check: if its static field is still null, it constructs
 * the service with its parameterless constructor, stores it, and returns that stored object on
 * this and every later call. The fields are assigned only inside their own accessors, so no
 * instance exists until something asks for it, and nothing here clears it again.
 */
namespace App.Services
{
    internal static class ServiceLocator
    {
        /// <summary>
        /// Each field backs exactly one accessor below and stays null until that accessor first
        /// runs; no code in this class resets it.
        /// </summary>
        private static ServiceOne firstInstance;
        private static ServiceTwo secondInstance;
        private static ServiceThree thirdInstance;
        private static ServiceFour fourthInstance;
        private static ServiceFive fifthInstance;
        private static ServiceSix sixthInstance;
        private static ServiceSeven seventhInstance;
        private static ServiceEight eighthInstance;
        private static ServiceNine ninthInstance;
        private static ServiceTen tenthInstance;

        public static ServiceOne FirstInstance
        {
            get
            {
                // The null test makes construction happen once: the first call creates the
                // service, and later calls go straight to the return.
                if (firstInstance == null)
                {
                    firstInstance = new ServiceOne();
                }
                return firstInstance;
            }
        }
        public static ServiceTwo SecondInstance
        {
            get
            {
                if (secondInstance == null)
                {
                    secondInstance = new ServiceTwo();
                }
                return secondInstance;
            }
        }
        public static ServiceThree ThirdInstance
        {
            get
            {
                if (thirdInstance == null)
                {
                    thirdInstance = new ServiceThree();
                }
                return thirdInstance;
            }
        }
        public static ServiceFour FourthInstance
        {
            get
            {
                if (fourthInstance == null)
                {
                    fourthInstance = new ServiceFour();
                }
                return fourthInstance;
            }
        }
        /// <summary>
        /// Unlike the other nine, the fifth service is reached through a method rather than a
        /// property, so callers write GetFifthInstance(); the caching rule is the same.
        /// </summary>
        public static ServiceFive GetFifthInstance()
        {
            if (fifthInstance == null)
            {
                fifthInstance = new ServiceFive();
            }
            return fifthInstance;
        }
        public static ServiceSix SixthInstance
        {
            get
            {
                if (sixthInstance == null)
                {
                    sixthInstance = new ServiceSix();
                }
                return sixthInstance;
            }
        }
        public static ServiceSeven SeventhInstance
        {
            get
            {
                if (seventhInstance == null)
                {
                    seventhInstance = new ServiceSeven();
                }
                return seventhInstance;
            }
        }
        public static ServiceEight EighthInstance
        {
            get
            {
                if (eighthInstance == null)
                {
                    eighthInstance = new ServiceEight();
                }
                return eighthInstance;
            }

        }
        public static ServiceNine NinthInstance
        {
            get
            {
                if (ninthInstance == null)
                {
                    ninthInstance = new ServiceNine();
                }
                return ninthInstance;
            }
        }
        /// <summary>
        /// This is the last of the ten accessors; adding a service means pairing a new static field
        /// with a getter shaped like this one.
        /// </summary>
        public static ServiceTen TenthInstance
        {
            get
            {
                if (tenthInstance == null)
                {
                    tenthInstance = new ServiceTen();
                }
                return tenthInstance;
            }
        }
    }
}
