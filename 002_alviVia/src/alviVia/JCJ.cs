/*
 * Callback contract in which most methods share leading id, code, name and path arguments, some
 * followed by a value and an extra string. bJ and NW are parameterless queries returning a bool
 * and a string. Method A also receives a position, byte count, data buffer and a bool[] cancel.
 * Arrays are reference types, so whatever an implementer writes into cancel is visible to the
 * caller.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JCJ
{
bool bJ();
string NW();
void FireError(int errorCode, string description);
void cc(string id, int code, string name, string path, string value);
void A(string id, int code, string name, string path, string value, long position, int count, byte[] data, bool[] cancel);
void N(string id, int code, string name, string path, string value, string[] values);
void cb(string id, int code, string name, string path, string value);
/// <summary>
/// WZ departs from the shared shape: it takes only an id and a Kv item.
/// </summary>
void WZ(string id, Kv item);
void m(string id, int code, string name, string path, string value, string extra);
void T(string id, int code, string name, string path, string value, string extra);
void O(string id, int code, string name, string path, string value, string extra);
void cA(string id, int code, string name, string path, string value);
void cW(string id, int code, string name, string path, string value);
/// <summary>
/// Ab and AA carry no value, only id, code, name and path.
/// </summary>
void Ab(string id, int code, string name, string path);
void AA(string id, int code, string name, string path);
void cQ(string id, int code, string name, string path, string value);
void v(string id, int code, string name, string path, string value, string extra);
void cK(string id, int code, string name, string path, string value);
}
}
