// Copied (issue 6) from src/nsoftware/async/IPWorksEDI/Rnifreceiver.cs: the sync public namespace uses RnifreceiverExtraValues but lacked it.
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
namespace nsoftware.IPWorksEDI {
/// <summary>
///   The class that provides the RNIF functionality for receiving a message.
/// </summary>
/// <remarks>
///   The RNIFReceiver class provides the functionality to accept RNIF messages.
///   
///   Messages will be processed upon passing the message to the component via the <see cref="RequestB" />
///   or <see cref="Request" /> property or the <see cref="SetRequestStream"/> method,
///   and calling <see cref="ReadRequest"/>. They are deconstructed and all the component's properties are set to the correct value.
///   Refer to the descriptions of each property for information on which message they correspond to.
///   
///   If the message is an action and it has attachments, the attachments can be extracted using the <see cref="Attachments"/> collection.
///   
///   Once a message has been read, a response can be crafted by setting the component properties to the desired values and using
///   the <see cref="ServiceContent"/> property to pass the service content to the component.
///   Once the service content has been set, the response can be sent using the <see cref="SendResponse"/> method.
///   
///   To parse a message that has already been built and to have access to the value of all the properties, use the <see cref="ParseRequest"/> method.
/// </remarks>
#if NETSTANDARD && !NETSTANDARD2_0
class RnifreceiverExtraValues : LicenseProvider { 
#else
class RnifreceiverExtraValues : LicenseProvider, ILicenseProvider {
#endif
#if NETSTANDARD && !NETSTANDARD2_0
public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
#else
public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
#endif
if(context.UsageMode == LicenseUsageMode.Runtime)
	return null;
try{
string gl;
int ret = 0;
gl = alviVia.Jai.o(90, type, ref ret);
if(ret == 0){
	return new RuntimeLicense((Rnifreceiver)instance, gl);
}
} catch(Exception) {
	return new RuntimeLicense((Rnifreceiver)instance, "");
}
return new RuntimeLicense((Rnifreceiver)instance, "");
}
}
}
