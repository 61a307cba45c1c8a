/*
 * Finds which proxy applies to a URL through WinHTTP, and adds small helpers for reading registry
 * values and a record of endpoint settings. FindProxy reads the current user's proxy
 * configuration. If it has an auto-config URL, it uses that script; otherwise it falls back to
 * DHCP/DNS auto-detection. When a WinHTTP proxy resolver can be created, FindProxy registers
 * OnResolverStatus as the callback, starts the request and polls for up to five seconds. The
 * callback and FindProxy share only the static fields resolveCompleted and resolvedProxy. Without
 * a resolver, a synchronous lookup is used instead.
 */
namespace alviVia {
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Plain record whose equality and hash cover all seven fields, so two instances built from the
/// same values are equal.
/// </summary>
internal sealed class EndpointSettings {
public int Type;
public string Descriptor;
public string Auth;
public bool Secure;
public string Host;
public string Password;
public string Serial;
public EndpointSettings(int type, string descriptor, string auth, bool secure, string host, string password, string serial) { Type = type; Descriptor = descriptor; Auth = auth; Secure = secure; Host = host; Password = password; Serial = serial; }
/// <summary>
/// Descriptor and Secure are left out; for Type 1, Host "h", Password "p", Serial "s" and Auth "a"
/// the result is "1: h(p, s/n: s, a)".
/// </summary>
public override string ToString() { return Type + ": " + Host + "(" + Password + ", s/n: " + Serial + ", " + Auth + ")"; }
public override bool Equals(object obj) {
EndpointSettings other = obj as EndpointSettings;
// Strings are compared with ==, which compares by value, and two null strings count as equal.
if (other == null) return false; else return Type == other.Type && Descriptor == other.Descriptor && Auth == other.Auth && Secure == other.Secure && Host == other.Host && Password == other.Password && Serial == other.Serial;
}
public override int GetHashCode() {
// XOR of the field hashes, with null strings contributing 0, so equal objects always hash alike;
// swapping the same value between two string fields leaves the hash unchanged.
return Type.GetHashCode() ^ (Descriptor == null ? 0 : Descriptor.GetHashCode()) ^ (Auth == null ? 0 : Auth.GetHashCode()) ^ Secure.GetHashCode() ^ (Host == null ? 0 : Host.GetHashCode()) ^ (Password == null ? 0 : Password.GetHashCode()) ^ (Serial == null ? 0 : Serial.GetHashCode());
}
}

internal sealed class StatusEventArgs : System.EventArgs {
public int Code;
public bool Cancel;
public StatusEventArgs() {
}
}

internal sealed class RegistryHelper {
/// <summary>
/// Returns an empty string both when the subkey is missing and when the value cannot be read.
/// </summary>
public static string ReadCurrentUserValue(string subKey, string valueName) {
return ReadValue(Microsoft.Win32.Registry.CurrentUser, subKey, valueName); }
private static string ReadValue(Microsoft.Win32.RegistryKey root, string subKey, string valueName) {
string result;
Microsoft.Win32.RegistryKey key = root.OpenSubKey(subKey);
  if (key == null) {
   return string.Empty;
} else {
   try {
  
     // The String.Empty default covers a missing value; non-string values are turned into text, so
     // a DWORD of 5 becomes "5".
     result = key.GetValue(valueName, String.Empty).ToString();
  
   }
   catch (System.Exception) {
 
    // Any failure while reading yields an empty string instead of an exception.
    result = string.Empty;
   }
   return result;
  } // endif key == null
 }

/// <summary>
/// Returns true only when the DWORD is exactly 1; a missing key, or a missing value (default 0),
/// gives false.
/// </summary>
public static bool IsDynamicDaylightTimeDisabled() {
System.Object value = null;
Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation");
bool disabled = false;
  if (key != null) { 
   
  
    value = key.GetValue("DynamicDaylightTimeDisabled", (System.Object)0);
    key.Close();
    
    if ((int)value == 1)
    {
     disabled = true;
  
    } else {
      disabled = false;
    }
  }
  return disabled;
}
}


internal sealed class SystemProxyResolver {
 private const uint WINHTTP_ACCESS_TYPE_DEFAULT_PROXY = 0;
 private const uint WINHTTP_ACCESS_TYPE_NO_PROXY = 1;
 private const uint WINHTTP_ACCESS_TYPE_NAMED_PROXY = 3;
 private const uint WINHTTP_FLAG_ASYNC = 0x10000000;
 private const uint WINHTTP_AUTOPROXY_AUTO_DETECT = 1;
 private const uint WINHTTP_AUTOPROXY_CONFIG_URL = 2;
 private const uint WINHTTP_AUTO_DETECT_TYPE_DHCP_AND_DNS_A = 3;
 /// <summary>
 /// Values of the Scheme field in ProxyResultEntry, tested in OnResolverStatus.
 /// </summary>
 private const int SCHEME_NONE = 0;
 private const int SCHEME_HTTP = 1;
 private const int SCHEME_HTTPS = 2;
 private const int SCHEME_FTP = 3;
 private const int SCHEME_SOCKS = 4;

 /// <summary>
 /// Sequential layout; the field order and types must match the native structure it is marshalled
 /// into.
 /// </summary>
 [StructLayout(LayoutKind.Sequential, CharSet= CharSet.Unicode)]
private struct IeProxyConfig {
  [MarshalAs(UnmanagedType.Bool)]
  public bool AutoDetect;
  [MarshalAs(UnmanagedType.LPWStr)]
  public string AutoConfigUrl;
  [MarshalAs(UnmanagedType.LPWStr)]
  public string Proxy;
  [MarshalAs(UnmanagedType.LPWStr)]
  public string ProxyBypass;
 }

 [DllImport("winhttp.dll", EntryPoint="WinHttpGetIEProxyConfigForCurrentUser", SetLastError=true)]
 private static extern bool WinHttpGetIEProxyConfigForCurrentUser(
  ref IeProxyConfig config);

[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
private struct AutoProxyOptions {
  public UInt32 Flags;
  public UInt32 AutoDetectFlags;
  [MarshalAs(UnmanagedType.LPWStr)]
  public string AutoConfigUrl;
  public IntPtr Reserved1;
  public UInt32 Reserved2;
  public bool AutoLogonIfChallenged;
 }

[DllImport("Winhttp.dll", EntryPoint="WinHttpOpen", SetLastError=true)]
 private static extern IntPtr WinHttpOpen(
  string userAgent,
  UInt32 accessType,
  [MarshalAs(UnmanagedType.LPWStr)]
  string proxyName,
  [MarshalAs(UnmanagedType.LPWStr)]
  string proxyBypass,
  UInt32 flags);

[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
private struct ProxyInfo {
 public UInt32 AccessType;
 [MarshalAs(UnmanagedType.LPWStr)]
 public string Proxy;
 [MarshalAs(UnmanagedType.LPWStr)]
 public string ProxyBypass;
 }

 [DllImport("winhttp.dll", EntryPoint="WinHttpGetProxyForUrl", SetLastError=true, CharSet=CharSet.Unicode)]
 private static extern bool WinHttpGetProxyForUrl(
  IntPtr session,
  [MarshalAs(UnmanagedType.LPWStr)]
  string url,
  ref AutoProxyOptions options,
  out ProxyInfo proxyInfo);
 [DllImport("winhttp.dll", EntryPoint="WinHttpCloseHandle", SetLastError = true)]
 private static extern bool WinHttpCloseHandle(
  IntPtr handle);
[DllImport("winhttp.dll", EntryPoint="WinHttpCreateProxyResolver", SetLastError=true)]
 private static extern UInt32 WinHttpCreateProxyResolver(
  IntPtr session,
  ref IntPtr resolver);

/// <summary><para>This delegate type represents a method to be invoked when WinHTTP's status changes.</para></summary>
     private delegate void StatusCallback(
  IntPtr handle,
  IntPtr context,
  UInt32 status,
  IntPtr statusInfo,
  UInt32 statusInfoLength);

 [DllImport("winhttp.dll", EntryPoint="WinHttpGetProxyForUrlEx", SetLastError = true)]
 private static extern bool WinHttpGetProxyForUrlEx(
  IntPtr resolver,
  [MarshalAs(UnmanagedType.LPWStr)]
  string url,
  ref AutoProxyOptions options,
  IntPtr context);
 [DllImport("winhttp.dll", EntryPoint="WinHttpGetProxyResult", SetLastError = true)]
 private static extern UInt32 WinHttpGetProxyResult(
  IntPtr resolver,
  out ProxyResult result);
 /// <summary>
 /// Only the entry count and a pointer to the native entry array; just the first entry is read.
 /// </summary>
 [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
 private struct ProxyResult {
  public UInt32 EntryCount;
  public IntPtr Entries;
 }

/// <summary>
/// Read from unmanaged memory with Marshal.PtrToStructure, so the layout must match the native
/// entry exactly.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
private struct ProxyResultEntry   {
 public bool IsProxy;
 public bool IsBypass;
 public UInt32 Scheme;
 [MarshalAs(UnmanagedType.LPWStr)]
 public string Proxy;
 public UInt32 Port;
 }

[DllImport("winhttp.dll", EntryPoint="WinHttpSetStatusCallback", SetLastError=true)]
 private static extern IntPtr WinHttpSetStatusCallback(
  IntPtr handle,
  SystemProxyResolver.StatusCallback callback,
  UInt32 notificationFlags,
  UInt32 reserved);
/// <summary>
/// Set by the callback and polled by FindProxy; FindProxy clears it before each asynchronous
/// request.
/// </summary>
static bool resolveCompleted = false;
 private static StatusCallback resolverCallback;



 /// <summary>
 /// Called by WinHTTP for the flags registered in FindProxy, with a as the resolver handle. It
 /// formats the first result entry into resolvedProxy and closes the resolver, so each resolver is
 /// used for one request only.
 /// </summary>
 private static void OnResolverStatus(
  IntPtr a,
  IntPtr b,
  UInt32 c,
  IntPtr d,
  UInt32 f) {
  ProxyResult g = new ProxyResult();
  
  try {
   WinHttpGetProxyResult(a, out g);

   // With no entries, resolvedProxy keeps the "" set in FindProxy.
   if (g.EntryCount != 0)
   {
    ProxyResultEntry l = (ProxyResultEntry)System.Runtime.InteropServices.Marshal.PtrToStructure(g.Entries, typeof(ProxyResultEntry));
    // For an HTTP entry with host "p" and port 8080 this gives "PROXY p:8080"; SCHEME_NONE leaves
    // "", and any unknown scheme is treated as SOCKS.
    switch ((int)l.Scheme)
    {
     case SCHEME_NONE:
      break;
     case SCHEME_HTTP:
     case SCHEME_HTTPS:
     case SCHEME_FTP:
      resolvedProxy = "PROXY " + l.Proxy + ":" + ((ushort)l.Port).ToString();
      break;
     case SCHEME_SOCKS:
     default:
      resolvedProxy = "SOCKS " + l.Proxy + ":" + ((ushort)l.Port).ToString();
      break;
    }
   }
  } finally {
   //close resolver handle
   if (a != IntPtr.Zero) {
    WinHttpCloseHandle(a);
    a = IntPtr.Zero;
   }
  }
  // Raised only after the handle is closed, so FindProxy cannot return while the callback still
  // uses it.
  resolveCompleted = true;
 }

 /// <summary>
 /// Returns a "PROXY host:port" or "SOCKS host:port" string from the resolver path, the raw proxy
 /// string from the synchronous path, or "" when nothing is found.
 /// </summary>
 public static string FindProxy(string url, edM logger)
 {
  IeProxyConfig proxy_config_info = new IeProxyConfig();
  string autoconfig_url = "";
  try
  {
   // If the call fails the struct keeps its defaults, leaving AutoConfigUrl null, which the check
   // below treats like an empty URL.
   WinHttpGetIEProxyConfigForCurrentUser(ref proxy_config_info);
   autoconfig_url = proxy_config_info.AutoConfigUrl;
  }
  catch (System.Exception)
  {
   autoconfig_url = "";
  }

  AutoProxyOptions proxy_info = new AutoProxyOptions();
  ProxyInfo proxy_info_list = new ProxyInfo();
  IntPtr proxy_session = IntPtr.Zero;

  try
  {
   
   if (autoconfig_url != null && autoconfig_url.Length > 0)
   {
    logger.E("System AutoConfigURL: " + autoconfig_url);
    // The session is opened in asynchronous mode, which the resolver path needs because its
    // results arrive through the callback.
    proxy_session = WinHttpOpen("", WINHTTP_ACCESS_TYPE_DEFAULT_PROXY, null, null, WINHTTP_FLAG_ASYNC);
    proxy_info.Flags = WINHTTP_AUTOPROXY_CONFIG_URL;
    proxy_info.AutoConfigUrl = autoconfig_url;
    proxy_info.AutoDetectFlags = 0;
    proxy_info.AutoLogonIfChallenged = false;
    proxy_info.Reserved1 = IntPtr.Zero;
    proxy_info.Reserved2 = 0;
   } else
   {
    // Synchronous session, so creating a resolver on it leaves resolver_session zero and control
    // goes to the synchronous WinHttpGetProxyForUrl branch.
    proxy_session = WinHttpOpen("", WINHTTP_ACCESS_TYPE_NO_PROXY, null, null, 0);
    proxy_info.Flags = WINHTTP_AUTOPROXY_AUTO_DETECT;
    proxy_info.AutoConfigUrl = "";
    proxy_info.AutoDetectFlags = WINHTTP_AUTO_DETECT_TYPE_DHCP_AND_DNS_A;
    proxy_info.AutoLogonIfChallenged = true;
    proxy_info.Reserved1 = IntPtr.Zero;
    proxy_info.Reserved2 = 0;
   }

   if (proxy_session != IntPtr.Zero)
   {
    IntPtr resolver_session = IntPtr.Zero;
    
    const long WINHTTP_CALLBACK_FLAG_REQUEST_ERROR = 0x200000;
    const long WINHTTP_CALLBACK_FLAG_GET_PROXY_FOR_URL_COMPLETE = 0x1000000;
    
    // The return code is ignored; success is judged only by whether resolver_session is non-zero.
    WinHttpCreateProxyResolver(proxy_session, ref resolver_session);
    if (resolver_session != IntPtr.Zero)
    {
     // The delegate is also held in a static field, so it stays reachable until the callback
     // has run.
     StatusCallback cb = new StatusCallback(OnResolverStatus);
     resolverCallback = cb;
     // Registering for both errors and completion makes the callback run on failure too, so the
     // wait below can end early.
     WinHttpSetStatusCallback(resolver_session, cb, (uint)(WINHTTP_CALLBACK_FLAG_REQUEST_ERROR | WINHTTP_CALLBACK_FLAG_GET_PROXY_FOR_URL_COMPLETE), 0);

     // Both fields are reset before the request starts, so a result left by an earlier call is not
     // returned.
     resolveCompleted = false;
     resolvedProxy = "";

     if (WinHttpGetProxyForUrlEx(resolver_session, url, ref proxy_info, IntPtr.Zero))
     {
      // Polls every 10 ms for at most 5 seconds.
      DateTime stopTime = DateTime.Now.AddSeconds(5);
      while (!resolveCompleted && DateTime.Now < stopTime) {
       System.Threading.Thread.Sleep(10);
      }

      if (!resolveCompleted)
      {
       logger.M("\r\nError: PACURL timeout");
      }

      // Also reached on timeout, in which case the value is usually the "" set above.
      return resolvedProxy;
     }
    } else
    {
     if (WinHttpGetProxyForUrl(proxy_session, url, ref proxy_info, out proxy_info_list))
     {
      // Only a named-proxy result with a non-empty proxy string counts as found.
      if (proxy_info_list.AccessType == WINHTTP_ACCESS_TYPE_NAMED_PROXY && proxy_info_list.Proxy.Length > 0)
      {
       logger.M("\r\nFound proxy for \"" + url + "\". Proxy server: " + proxy_info_list.Proxy);
       return proxy_info_list.Proxy;
      }
     }
    }

    // Reached when the asynchronous request fails to start or the synchronous lookup finds no
    // named proxy.
    logger.M("\r\nDid not find proxy for \"" + url + "\".");
    return "";           
   }
  } finally {
   //free proxy session handle
   if (proxy_session != IntPtr.Zero)
   {
    // Runs on every exit from the try, including the early returns, so the session handle is
    // always closed.
    WinHttpCloseHandle(proxy_session);
    proxy_session = IntPtr.Zero;
   }
  }
  
  // Reached only when WinHttpOpen returned a zero handle.
  return "";
 }
 
 /// <summary>
 /// Shared across calls and cleared before each asynchronous request, so a request with no usable
 /// entry returns "".
 /// </summary>
 private static string resolvedProxy = "";

}

} // namespace alviVia
