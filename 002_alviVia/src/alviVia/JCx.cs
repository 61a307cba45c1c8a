/*
 * Plain value struct with two IntPtr fields and one int field, and no behaviour of its own.
 */
using System;
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal struct JCx
{
public IntPtr M;
public int Y;
public IntPtr G;
}
}
