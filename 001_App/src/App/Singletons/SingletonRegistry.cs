/*
 * Holds one shared instance of each of ten service types for the application, each created on
 * first request and kept in a private static field afterwards. Callers reach them only through the
 * static getters and one method, so no instance exists until it is first asked for, and
 * construction order follows the order of those first requests. Once made, an instance is never
 * cleared or replaced by this code.
 */
namespace App.Singletons {
    using System.Xaml;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;
    using System.Windows.Threading;
    using System.Windows.Forms;
    using System.Security.Cryptography;
    using System.Windows.Interactivity;
    using Newtonsoft.Json;
    using FirstFloor.ModernUI.Presentation;
    using FirstFloor.ModernUI.Windows;
    using FirstFloor.ModernUI.Windows.Controls;
    using FirstFloor.ModernUI.Windows.Converters;
    using FirstFloor.ModernUI.Windows.Navigation;

    internal static class SingletonRegistry {
        /// <summary>
        /// Each field stays null until its matching getter first runs, and is read only through
        /// that getter.
        /// </summary>
        private static AccountService _accounts;
        private static PaymentService _payments;
        private static AddressBook _addresses;
        private static JournalWriter _journal;
        private static AkaHandler _akaHandler;
        private static PolicyEngine _policies;
        private static EventRouter _events;
        private static SequenceCounter _sequence;
        private static GeoTracker _geo;

        public static AccountService Accounts {
            get {
                if (_accounts == null) {
                    // Built with no arguments, so the service must set itself up without outside
                    // input; later calls return this same object.
                    _accounts = new AccountService();
                }
                return _accounts;
            }
        }

        public static PaymentService Payments {
            get {
                if (_payments == null) {
                    _payments = new PaymentService();
                }
                return _payments;
            }
        }

        public static AddressBook Addresses {
            get {
                if (_addresses == null) {
                    _addresses = new AddressBook();
                }
                return _addresses;
            }
        }

        public static JournalWriter Journal {
            get {
                if (_journal == null) {
                    _journal = new JournalWriter();
                }
                return _journal;
            }
        }

        /// <summary>
        /// A method rather than a property, but it creates and reuses its instance the same way as
        /// the properties.
        /// </summary>
        public static AkaHandler GetAkaHandler() {
            if (_akaHandler == null) {
                _akaHandler = new AkaHandler();
            }
            return _akaHandler;
        }

        public static PolicyEngine Policies {
            get {
                if (_policies == null) {
                    _policies = new PolicyEngine();
                }
                return _policies;
            }
        }

        public static EventRouter Events {
            get {
                if (_events == null) {
                    _events = new EventRouter();
                }
                return _events;
            }
        }
        /// <summary>
        /// Declared apart from the other fields, yet it follows the same create-once pattern.
        /// </summary>
        private static ZoneResolver _zones;
        public static ZoneResolver Zones {
            get {
                if (_zones == null) {
                    _zones = new ZoneResolver();
                }
                return _zones;
            }
        }

        public static SequenceCounter Sequence {
            get {
                if (_sequence == null) {
                    // Every caller shares this one counter object, so any state it keeps is seen
                    // across the whole application.
                    _sequence = new SequenceCounter();
                }
                return _sequence;
            }
        }

        public static GeoTracker Geo {
            get {
                if (_geo == null) {
                    _geo = new GeoTracker();
                }
                return _geo;
            }
        }
    }
}
