using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;

using static System.Buffer;
using static System.Math;

/// <summary>
/// Orders MonitoredRegister items; an item that is not a MonitoredRegister in x sorts before y, and
/// one in y sorts after x.
/// </summary>
sealed class ItemComparer : IComparer
{
    int IComparer.Compare(object x, object y)
    {
        MonitoredRegister monX = x as MonitoredRegister;
        if (monX == null)
            return -1;
        MonitoredRegister monY = y as MonitoredRegister;
        if (monY == null)
            return 1;


        return monX.CompareTo(monY);
    }
}
