/*
 * Wraps a response object whose type is only known at runtime and reads or writes its Body,
 * StatusCode and Headers properties through reflection. ResponseServer reads Body once when
 * constructed and creates a ReturnHeader that links back to it, and ReturnHeader.Add reaches the
 * headers through that link.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using nsoftware.IPWorksEDI;
using alviVia;

namespace alviVia {
internal class ResponseServer {
   private Object wp = null;
   private Stream br = null;
   private ReturnHeader bm = null;

   public ResponseServer(Object wt) {
      this.wp = wt;
	  if (this.wp != null)
		br = this.wp.GetType().GetProperty("Body").GetValue(this.wp, null) as Stream;
	  bm = new ReturnHeader(this);
   }

   public Object GetWrappedResponse() {
      return wp;
   }

   public ReturnHeader get_Return() {
	   return bm;
   }

   internal Stream DangerousGetBody() {
	   return br;
   }

   public int get_StatusCode() {
	   return (int)wp.GetType().GetProperty("StatusCode").GetValue(wp, null);
   }

   public void set_StatusCode(int scode) {
		wp.GetType().GetProperty("StatusCode").SetValue(wp, scode, null);
   }

}

internal class ReturnHeader {
   private ResponseServer wr = null;

   public ReturnHeader(ResponseServer wt) {
      this.wr = wt;
   }

   public void Add(string ws, string wu) {
	   if (wr != null) {
			var wrappedResponse = wr.GetWrappedResponse();
			if (wrappedResponse != null) {
				var headersProperty = wrappedResponse.GetType().GetProperty("Headers");
				var headers = headersProperty.GetValue(wrappedResponse, null);
				// Headers is used through its generic IDictionary interface, so Add receives a
				// string key and a StringValues value.
				var headersInterface = headers.GetType().GetInterface("IDictionary`2");
				var addMethod = headersInterface.GetMethod("Add");
				var stringValuesType = Bhx.k("Microsoft.Extensions.Primitives.StringValues");
				// The header text is wrapped by calling a one-argument constructor on the
				// looked-up type.
				var stringValuesInstance = Activator.CreateInstance(stringValuesType, new object[] {wu});
				addMethod.Invoke(headers, new object[] {ws, stringValuesInstance});
			}
	   }
   }

}

}
