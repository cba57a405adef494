/*
 * Holds one news item as settable properties, plus a read-only DateString that formats the item's
 * date for display.
 */
using System;

namespace ControlCenter.APIClient
{
    class ProductNews
    {
        private int _id;
        private string _locale;
        /// <summary>
        /// Stays DateTime.MinValue until Date is set, and DateString then formats that value.
        /// </summary>
        private DateTime _date;
        private string _author;
        private string _title;
        private string _content;
        private string _uri;

        public int ID {
            get { return _id; }
            set { _id = value; }
        }

        public string Locale {
            get { return _locale; }
            set { _locale = value; }
        }

        public DateTime Date {
            get { return _date; }
            set { _date = value; }
        }

        /// <summary>
        /// Computed on each read: Date is passed as the only argument to the format pattern from
        /// ResourceStrings.blv, so the result follows that pattern and the current culture.
        /// </summary>
        public string DateString {
            get {
                return string.Format(
                    ResourceStrings.blv(739814688),
                    Date
                );
            }
        }
        
        public string Author {
            get { return _author; }
            set { _author = value; }
        }

        public string Title {
            get { return _title; }
            set { _title = value; }
        }

        public string Content {
            get { return _content; }
            set { _content = value; }
        }

        public string LocationURI {
            get { return _uri; }
            set { _uri = value; }
        }
    }
}
