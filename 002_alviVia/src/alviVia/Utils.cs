/*
 * Reaches Windows Forms through reflection, so this code runs whether or not that assembly is
 * loaded. FormsAssemblyLoader finds the assembly among those already loaded, and MessageLoopHelper
 * uses it to ask whether a message loop is running and to call Application.DoEvents. Each lookup
 * runs once under a lock, and its result, found or not, is cached in static fields. EncodingUtil
 * passes byte and string conversion to ewa.
 */
using System;
using System.Resources;

namespace alviVia {
internal class FormsAssemblyLoader {
 public static System.Reflection.Assembly GetFormsAssembly() {
  // Once the assembly is found, this returns without locking. When nothing was found, later calls
  // take the lock but skip the scan because searched is set.
  if (formsAssembly != null) return formsAssembly;
  lock (FormsAssemblyNames) {
   if (searched == false) {

    if (formsAssembly != null) return formsAssembly;

    System.Reflection.Assembly found = null;
    // Only assemblies already loaded are compared by full name, so nothing gets loaded; the first
    // loaded assembly that matches either entry wins.
    foreach (System.Reflection.Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies () ) {
     foreach (string name in FormsAssemblyNames) {
      if (name == assembly.FullName) {
       found = assembly;
       break;
      }
     }
     if (found != null) break;
    }
    formsAssembly = found;
    searched = true;
   }
  }
  return formsAssembly;
 }
 public static object InvokeStatic(System.Reflection.Assembly assembly, string typeName, string methodName, params object[] args) {

  // Argument types come from the runtime types, and a null argument is typed as object, so it
  // matches only a parameter declared as object.
  System.Collections.Generic.List<System.Type> argTypes = null;
  if (args != null && args.Length != 0) {
   argTypes = new System.Collections.Generic.List<System.Type>();
   for (int i = 0; i < args.Length;i++) {
    argTypes.Add ((args[i] == null ? typeof(object) : args[i]. GetType())) ;
   }
  }
  if (argTypes == null) {
   // With no arguments the method is found by name alone, which throws AmbiguousMatchException if
   // the type has several public static overloads of that name.
   return assembly.GetType(typeName) .GetMethod(methodName, System.Reflection.BindingFlags. Static | System.Reflection.BindingFlags. Public) .Invoke(null, args) ;
  }
  else {
   return assembly.GetType(typeName) .GetMethod(methodName, System.Reflection.BindingFlags. Static | System.Reflection.BindingFlags. Public, null, argTypes.ToArray (), null) .Invoke(null, args) ;
  }
 }
 private static System.Reflection.Assembly formsAssembly = null;
 private static bool searched = false;
 public static string[] FormsAssemblyNames = {"System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
 "System.Windows.Forms, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"};
}
internal class MessageLoopHelper {
 [System.Runtime.CompilerServices.SpecialName]
 public static bool IsMessageLoopRunning() {
  // messageLoopState is 0 before the check, 1 when a running loop was seen, and -1 when none was
  // seen or the check failed; the finally turns every outcome except a running loop into -1. The
  // answer is cached, so a loop started later is not reported.
  if (messageLoopState == 0) {
   lock (syncRoot) {
    if (messageLoopState == 0) {
     try {
      System.Reflection.Assembly formsAssembly = FormsAssemblyLoader.GetFormsAssembly();
      if (formsAssembly != null) {
       System.Type applicationType = formsAssembly.GetType ("System.Windows.Forms.Application") ;
       if (applicationType != null) {
        System.Reflection.MethodInfo getter = applicationType.GetMethod ("get_MessageLoop", System.Reflection.BindingFlags. Static | System.Reflection.BindingFlags. Public) ;
        if (getter != null) {
         bool running = (bool) getter.Invoke(null, null) ;
         if (running) {
          System.Threading.Interlocked.Increment(ref messageLoopState) ;
         }
        }
       }
      }
     }
     catch (System.Exception ) {
     }
     finally {
      if (messageLoopState == 0) {
       System.Threading.Interlocked.Decrement(ref messageLoopState) ;
      }
     }
    }
   }
  }
  if (messageLoopState > 0) {
   return true;
  }
  else return false;
 }
 public static void DoEvents() {
  if (doEventsMethod == null && doEventsResolved == 0) {
   lock (syncRoot) {
    if (doEventsMethod == null && doEventsResolved == 0) {
     try {
      System.Reflection.Assembly formsAssembly = FormsAssemblyLoader.GetFormsAssembly() ;
      if (formsAssembly != null) {
       System.Type applicationType = formsAssembly.GetType ("System.Windows.Forms.Application") ;
       if (applicationType != null) {
        doEventsMethod = applicationType.GetMethod ("DoEvents", System.Reflection.BindingFlags. Static | System.Reflection.BindingFlags. Public) ;
       }
      }
     }
     finally {
      // Marked resolved in finally, so the lookup runs only once even if it throws or finds
      // nothing; an exception from that first lookup still reaches the caller.
      System.Threading.Interlocked.Increment(ref doEventsResolved) ;
     }
    }
   }
  }
  if (doEventsMethod != null) {
   // Application.DoEvents processes the pending window messages.
   doEventsMethod.Invoke(null, null) ;
  }
 }
 private static object syncRoot = new object();
 private static System.Reflection.MethodInfo doEventsMethod = null;
 private static volatile int doEventsResolved = 0;
 private static volatile int messageLoopState = 0;
}
internal sealed class EncodingUtil {
 public static byte[] GetBytes(string text, string encoding) {
  return ewa. UF(text, encoding) ;
 }
 public static string GetString(byte[] data, string encoding) {
  return ewa. Uv(data, encoding) ;
 }
}
}
