using System;
using System.Collections.Generic;

namespace App
{
    /// <summary>The order the devices of one map pin are listed in: by name.</summary>
    internal sealed class DeviceComparer : IComparer<IGeolocalizable>
    {
        public int Compare(IGeolocalizable x, IGeolocalizable y)
        {
            return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
