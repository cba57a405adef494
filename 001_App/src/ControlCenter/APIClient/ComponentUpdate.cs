/*
 * Describes one component update with a version, a URL and a branch, held as plain properties that
 * Newtonsoft.Json can fill.
 */
using System;
using ZENSATIA.Common;

namespace ControlCenter.APIClient
{
    class ComponentUpdate
    {
        private string _uri;
        private string _branch;
        private ZENSATIAVersion _version = new ZENSATIAVersion(0, 0, 0, 0);

        // The version read from JSON replaces the initial 0.0.0.0, whose numbers cannot be set.
        [Newtonsoft.Json.JsonProperty(ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace)]
        public ZENSATIAVersion Version {
            get { return _version; }
            set { _version = value; }
        }

        public string URL {
            get { return _uri; }
            set { _uri = value; }
        }

        public string Branch {
            get { return _branch; }
            set { _branch = value; }
        }
    }
}
