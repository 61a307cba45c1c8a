/*
 * Declares the callback and listener contracts that components use to report events to their
 * owners: connections, transfer progress, headers, certificates, logging, and EDI parsing and
 * validation. Array-typed parameters such as bool[] accept or string[] fileName are references the
 * handler can write into, and that is how an event hands a decision or value back to the code that
 * raised it. Many interfaces come in families with shared member lists. Server variants add a
 * leading connectionId, and signed variants add FireSignerCertInfo, so one class can serve several
 * interfaces by implementing the matching methods once.
 */
namespace alviVia {
internal interface IHttpClientEvents : eNw {
 void FireConnected(int statusCode, string description) ;
 void FireDisconnected(int statusCode, string description) ;
 void FireEndTransfer(int direction) ;
 void FireError(int errorCode, string description) ;
 void FireHeader(string field, string value) ;
 /// <summary>
 /// The handler's answer to the redirect is written into accept.
 /// </summary>
 void FireRedirect(string location, bool[] accept) ;
 void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) ;
 void FireStartTransfer(int direction) ;
 void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) ;
}
/// <summary>
/// Compared with IAckServerEvents, no member takes a connectionId, and FireConnectionStatus stands
/// where the server has FireConnectionRequest.
/// </summary>
internal interface IAckClientEvents : eNw {
 void FireConnected(int statusCode, string description) ;
 void FireDisconnected(int statusCode, string description) ;
 void FireConnectionStatus(string connectionEvent, int statusCode, string description) ;
 void FireError(int errorCode, string description) ;
 void FireLog(int logLevel, string message, string logType) ;
 void FireAckIn(bool positive) ;
 /// <summary>
 /// The handler writes its choice into send.
 /// </summary>
 void FireAckOut(bool[] send) ;
 void FireEndTransfer() ;
 void FireStartTransfer() ;
 void FireTransfer(long bytesTransferred, byte[] text) ;
}
/// <summary>
/// Every member except FireConnectionRequest takes connectionId first, so a handler can tell
/// concurrent connections apart.
/// </summary>
internal interface IFileServerEvents : eoi {
 /// <summary>
 /// bufferSize, accept, errorCode and errorDescription are arrays the handler can write to;
 /// clientId, clientPassword and version are plain inputs.
 /// </summary>
 void FireAcceptConnection(string connectionId, string clientId, string clientPassword, int version, int[] bufferSize, bool[] accept, int[] errorCode, string[] errorDescription) ;
 /// <summary>
 /// accept, fileName, overwrite, errorCode and errorDescription can all be set by the handler for
 /// the incoming virtual file.
 /// </summary>
 void FireAcceptFile(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, bool[] accept, string[] fileName, bool[] overwrite, int[] errorCode, string[] errorDescription) ;
 void FireConnected(string connectionId, int statusCode, string description) ;
 /// <summary>
 /// Takes only the peer's address and port, with no connectionId.
 /// </summary>
 void FireConnectionRequest(string address, int port, bool[] accept) ;
 void FireDisconnected(string connectionId, int statusCode, string description) ;
 void FireError(string connectionId, int errorCode, string description) ;
 /// <summary>
 /// sendEndResponse is the one writable parameter; the others are plain values.
 /// </summary>
 void FireEndTransfer(string connectionId, int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, int recordCount, string dateTime, long bytes, string creator, bool[] sendEndResponse) ;
 void FirePITrail(string connectionId, int direction, byte[] command, int commandId, string commandDescription) ;
 void FireReadyToSend(string connectionId) ;
 /// <summary>
 /// localFile is an array, so the handler can supply or replace the local file name.
 /// </summary>
 void FireStartTransfer(string connectionId, int direction, string[] localFile, string virtualFileName, string virtualFileDate, string destination, string originator) ;
 void FireTransfer(string connectionId, int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, long bytesTransferred, byte[] text) ;
 void FireCertificateReceived(string connectionId, string certificate, int certificateType) ;
 /// <summary>
 /// reasonText is writable, while reasonCode and hash are passed by value.
 /// </summary>
 void FireEndResponse(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int recordCount, string dateTime, string[] reasonText, string hash, int reasonCode) ;
 void FireLog(string connectionId, int logLevel, string message, string logType) ;
}
/// <summary>
/// Carries the same transfer events as IFileServerEvents for a single connection: there is no
/// connectionId and no connection-level event such as FireConnected or FireAcceptConnection.
/// </summary>
internal interface IFileClientEvents : eNw {
 void FireEndResponse(string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int recordCount, string dateTime, string[] reasonText, string hash, int reasonCode) ;
 void FireError(int errorCode, string description) ;
 void FireEndTransfer(int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, int recordCount, string dateTime, long bytes, string creator, bool[] sendEndResponse) ;
 void FireStartTransfer(int direction, string[] localFile, string virtualFileName, string virtualFileDate, string destination, string originator) ;
 void FireCertificateReceived(string certificate, int certificateType) ;
 void FireTransfer(int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, long bytesTransferred, byte[] text) ;
 void FireAcceptFile(string virtualFileName, string virtualFileDate, string destination, string originator, bool[] accept, string[] fileName, bool[] overwrite, int[] errorCode, string[] errorDescription) ;
 void FirePITrail(int direction, byte[] command, int commandId, string commandDescription) ;
 void FireLog(int logLevel, string message, string logType) ;
}
internal interface IDataReceiver {
 void OnData(byte[] data, string name, int length) ;
 void OnError(int code, string description) ;
 void OnComplete() ;
}
internal interface IStatusReporter {
 void OnError(int code, string description) ;
 void OnStatus(int code) ;
}
/// <summary>
/// Session settings plus three callbacks, OnBlock, OnCredit and OnRestart, each ending with a
/// bool[] accept the handler writes into.
/// </summary>
internal interface ISessionState {
 int GetState() ;
 void Open(string host, int port) ;
 long GetOffset() ;
 void SetOffset(long offset) ;
 int GetTimeout() ;
 void SetTimeout(int timeout) ;
 int GetBlockSize() ;
 void SetBlockSize(int size) ;
 void OnBlock(long offset, int length, int sequence, int flags, int credit, bool[] accept) ;
 void OnCredit(int credit, int windowSize, bool[] accept) ;
 void OnRestart(long offset, int code, bool[] accept) ;
 bool IsConnected() ;
 bool IsBusy() ;
 void SetBusy(bool busy) ;
 bool IsSecure() ;
 bool IsCompressed() ;
 void SetCompressed(bool compressed) ;
 void SetIdentifier(string identifier) ;
 string GetLabel() ;
 void SetLabel(string label) ;
}
/// <summary>
/// IContentElement, IValueElement, ITypedElement and ICompositeElement each add getters returning L
/// on top of IEncodable's GetEncoded.
/// </summary>
internal interface IContentElement : Bw, IEncodable, Bx {
 L GetContent() ;
}
/// <summary>
/// Holds every IHttpClientEvents member except FireRedirect, plus all five ISecurityEvents members,
/// so one implementation can cover both sets.
/// </summary>
internal interface IMessageSenderEvents : eNw {
 /// <summary>
 /// This FireLog takes a logFile string, while the signed and transfer interfaces use a byte[]
 /// logData form.
 /// </summary>
 void FireLog(string logType, string logFile) ;
 void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] encoded) ;
 void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm) ;
 void FireConnected(int statusCode, string description) ;
 void FireDisconnected(int statusCode, string description) ;
 void FireEndTransfer(int direction) ;
 void FireError(int errorCode, string description) ;
 void FireHeader(string field, string value) ;
 void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) ;
 void FireStartTransfer(int direction) ;
 void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) ;
 void FireTokenAuthentication(string requestUrl, string[] token, string tokenType, bool[] skip) ;
}
/// <summary>
/// The HTTP client events without FireRedirect, plus the byte[] form of FireLog and
/// FireSignerCertInfo.
/// </summary>
internal interface ISignedHttpEvents : eNw {
 void FireConnected(int statusCode, string description) ;
 void FireDisconnected(int statusCode, string description) ;
 void FireEndTransfer(int direction) ;
 void FireError(int errorCode, string description) ;
 void FireHeader(string field, string value) ;
 void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) ;
 void FireStartTransfer(int direction) ;
 void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) ;
 void FireLog(string logType, byte[] logData) ;
 void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] encoded) ;
}
/// <summary>
/// Transfer events with no direction or percent; ISignedTransferEvents has these same members plus
/// FireSignerCertInfo.
/// </summary>
internal interface ISecureTransferEvents : eNw {
 void FireConnectionStatus(string connectionEvent, int statusCode, string description) ;
 void FirePITrail(int direction, string message) ;
 void FireHeader(string field, string value) ;
 void FireStartTransfer() ;
 void FireTransfer(long bytesTransferred) ;
 void FireEndTransfer() ;
 void FireError(int errorCode, string description) ;
 void FireLog(string logType, byte[] logData) ;
}
internal interface IEdiReceiverEvents : eNw {
 /// <summary>
 /// overwrite is an array the handler writes into.
 /// </summary>
 void FireEDIDataInfo(string ediType, string fileName, bool[] overwrite) ;
 void FireError(int errorCode, string description) ;
 void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm) ;
 void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] encoded) ;
 void FireCEMRequest(string requestIdentifier, string details) ;
 void FireCEMResponse(string requestIdentifier, string details) ;
 void FireLog(string logType, byte[] logData) ;
}
/// <summary>
/// ISignedDirectoryTransferEvents repeats these members and adds FireSignerCertInfo.
/// </summary>
internal interface IDirectoryTransferEvents : eNw {
 void FireConnectionStatus(string connectionEvent, int statusCode, string description) ;
 void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) ;
 void FireEndTransfer(int direction) ;
 void FireError(int errorCode, string description) ;
 void FirePITrail(int direction, string message) ;
 void FireStartTransfer(int direction) ;
 void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) ;
 void FireLog(string logType, byte[] logData) ;
}
internal interface ISchemaEvents {
 void FireError(int errorCode, string description) ;
 void FireResolveSchema(string transactionCode, string standardVersion) ;
}
internal interface ISignedDirectoryTransferEvents : eNw {
 void FireConnectionStatus(string connectionEvent, int statusCode, string description) ;
 void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) ;
 void FireEndTransfer(int direction) ;
 void FireError(int errorCode, string description) ;
 void FirePITrail(int direction, string message) ;
 void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] encoded) ;
 void FireStartTransfer(int direction) ;
 void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) ;
 void FireLog(string logType, byte[] logData) ;
}
internal interface IPartnerEvents {
 void FireError(int errorCode, string description) ;
 void FirePartner(string partnerId, string description) ;
 void FireProperty(string name, string value) ;
 void FirePartnerDirectory(string path, string[] partners) ;
}
internal interface ISchemaOutputEvents : ISchemaEvents {
 void FireOutput(byte[] data) ;
}
/// <summary>
/// ISignatureEvents declares the same parameter lists under On names for all members except
/// FireError.
/// </summary>
internal interface ISecurityEvents {
 void FireLog(string logType, string logFile) ;
 void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] encoded) ;
 void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm) ;
 void FireError(int errorCode, string description) ;
 void FireTokenAuthentication(string requestUrl, string[] token, string tokenType, bool[] skip) ;
}
internal interface ISignedTransferEvents : eNw {
 void FireConnectionStatus(string connectionEvent, int statusCode, string description) ;
 void FireEndTransfer() ;
 void FireError(int errorCode, string description) ;
 void FireHeader(string field, string value) ;
 void FirePITrail(int direction, string message) ;
 void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] encoded) ;
 void FireStartTransfer() ;
 void FireTransfer(long bytesTransferred) ;
 void FireLog(string logType, byte[] logData) ;
}
internal interface IEncodable {
 byte[] GetEncoded() ;
}
/// <summary>
/// IProgressListener, IProgressHandler and IProgressObserver declare identical members, so a single
/// public OnError and OnProgress pair on one class implements all three.
/// </summary>
internal interface IProgressListener {
 void OnError(int code, string description) ;
 void OnProgress(long bytesTransferred, int percentDone) ;
}
internal interface IProgressHandler {
 void OnError(int code, string description) ;
 void OnProgress(long bytesTransferred, int percentDone) ;
}
internal interface IProgressObserver {
 void OnError(int code, string description) ;
 void OnProgress(long bytesTransferred, int percentDone) ;
}
internal interface ICompositeElement : IValueElement, Bd, IEncodable, Bx {
 L GetFirstPart() ;
 L GetSecondPart() ;
 L GetThirdPart() ;
 L GetFourthPart() ;
 L GetFifthPart() ;
 L GetSixthPart() ;
}
/// <summary>
/// The parameter list matches IValidatorEvents.FireValidationError, so one can be forwarded to the
/// other argument for argument.
/// </summary>
internal interface IValidationErrorHandler {
 void OnValidationError(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string tagPath, string elementPosition, int line, int column, int position) ;
}
internal interface IChannelSink {
 void OnStateChanged(bool active) ;
 void OnClosed() ;
 void OnStatus(int code) ;
 void OnData(byte[] data, int length) ;
}
internal interface IByteCountSink {
 void OnBytesTransferred(long count) ;
}
internal interface IConnectionHandler {
 void SetActive(bool active) ;
 void OnDataReceived(byte[] data, int offset, int count) ;
 void OnStatusCode(int code) ;
 void OnOpened() ;
 void OnClosed() ;
 void OnMessage(string message) ;
 bool Accept(string value) ;
 void Reset() ;
 bool IsReady() ;
}
internal interface IDirectoryEventSink {
 void FireError(int errorCode, string description) ;
 void OnEntries(string path, string name, string[] entries) ;
 void OnHeader(string name, string value) ;
 void OnAttribute(string owner, string name, string value) ;
 void OnStatus(string message, int code) ;
 void OnMessage(string message) ;
 /// <summary>
 /// cancel is an array the handler can write into during progress reports.
 /// </summary>
 void OnProgress(long bytesTransferred, int percentDone, int direction, bool[] cancel) ;
}
internal interface IDataSource {
 int GetAvailable() ;
 int GetPending() ;
 int ReadInto(byte[] data, int offset) ;
}
internal interface IItemListener {
 void OnAdded(edM item) ;
 void OnRemoved(edM item) ;
}
internal interface ITypedElement : IIdentified, Bd, IEncodable {
 L GetTypedValue() ;
}
internal interface IBufferHandler {
 bool TryAppend(StringBuffer buffer, string text) ;
 void Store(string name, byte[] data) ;
}
internal interface IIdentified {
 Bu GetIdentifier() ;
}
internal interface IFileFilter {
 bool Accept(Bhq directory, string name) ;
}
internal interface IValueElement : Bd, IEncodable, Bx {
 L GetValue() ;
}
/// <summary>
/// Unlike the reader and parser warnings, this FireWarning gives elementPosition as an int and has
/// no line number.
/// </summary>
internal interface ITranslatorEvents {
 void FireError(int errorCode, string description) ;
 void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentTagPath, int elementPosition) ;
 void FireOutput(byte[] data) ;
}
/// <summary>
/// IDocumentParserEvents declares exactly these members. Apart from the loop pair, each End method
/// takes tag, controlNumber and fullSegment as its Start method does, and the transaction and group
/// ends add a count.
/// </summary>
internal interface IDocumentReaderEvents {
 void FireError(int errorCode, string description) ;
 void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentTagPath, string elementPosition, int line) ;
 void FireResolveSchema(string transactionCode, string standardVersion) ;
 void FireStartInterchange(string tag, string controlNumber, string fullSegment) ;
 void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) ;
 void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) ;
 void FireStartLoop(string name) ;
 void FireEndLoop() ;
 void FireEndTransaction(string tag, string controlNumber, int segmentCount, string fullSegment) ;
 void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) ;
 void FireEndInterchange(string tag, string controlNumber, string fullSegment) ;
 void FireSegment(string tag, string name, string loopName, string fullSegment) ;
}
internal interface ILogEvents {
 void FireError(int errorCode, string description) ;
 void FireLog(string logType, byte[] logData) ;
}
internal interface IDocumentParserEvents {
 void FireError(int errorCode, string description) ;
 void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentTagPath, string elementPosition, int line) ;
 void FireResolveSchema(string transactionCode, string standardVersion) ;
 void FireStartInterchange(string tag, string controlNumber, string fullSegment) ;
 void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) ;
 void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) ;
 void FireStartLoop(string name) ;
 void FireEndLoop() ;
 void FireEndTransaction(string tag, string controlNumber, int segmentCount, string fullSegment) ;
 void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) ;
 void FireEndInterchange(string tag, string controlNumber, string fullSegment) ;
 void FireSegment(string tag, string name, string loopName, string fullSegment) ;
}
internal interface IErrorEvents {
 void FireError(int errorCode, string description) ;
}
/// <summary>
/// The reader's events without FireWarning, plus FireValidationError, which reports line, column
/// and position.
/// </summary>
internal interface IValidatorEvents {
 void FireError(int errorCode, string description) ;
 void FireResolveSchema(string transactionCode, string standardVersion) ;
 void FireStartInterchange(string tag, string controlNumber, string fullSegment) ;
 void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) ;
 void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) ;
 void FireStartLoop(string name) ;
 void FireEndLoop() ;
 void FireEndTransaction(string tag, string controlNumber, int segmentCount, string fullSegment) ;
 void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) ;
 void FireEndInterchange(string tag, string controlNumber, string fullSegment) ;
 void FireSegment(string tag, string name, string loopName, string fullSegment) ;
 void FireValidationError(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string tagPath, string elementPosition, int line, int column, int position) ;
}
internal interface ISignatureEvents {
 void OnSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] encoded) ;
 void OnRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm) ;
 void OnTokenAuthentication(string requestUrl, string[] token, string tokenType, bool[] skip) ;
 void OnLog(string logType, string logFile) ;
 void FireError(int errorCode, string description) ;
}
/// <summary>
/// Every member except FireConnectionRequest takes connectionId first.
/// </summary>
internal interface IAckServerEvents : eoi {
 void FireConnected(string connectionId, int statusCode, string description) ;
 void FireConnectionRequest(string address, int port, bool[] accept) ;
 void FireDisconnected(string connectionId, int statusCode, string description) ;
 void FireError(string connectionId, int errorCode, string description) ;
 void FireEndTransfer(string connectionId) ;
 void FireStartTransfer(string connectionId) ;
 void FireTransfer(string connectionId, long bytesTransferred, byte[] text) ;
 void FireLog(string connectionId, int logLevel, string message, string logType) ;
 void FireAckIn(string connectionId, bool positive) ;
 void FireAckOut(string connectionId, bool[] send) ;
}
}
