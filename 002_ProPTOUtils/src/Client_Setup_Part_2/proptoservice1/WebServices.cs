/*
 * Sends SOAP requests over HTTP to a remote service and turns each reply into a typed value or an
 * event. Every operation can be called in three ways. A blocking call goes through Invoke, a
 * Begin/End pair is built on IAsyncResult, and an event-based Async call is routed through a
 * cached callback into a public Completed event. The Url and UseDefaultCredentials properties
 * share a flag. Default credentials switched on for a service on localhost at a high port are
 * switched off again when the URL moves away from localhost, unless the caller set the credential
 * setting directly. Per-call data travels only in the argument arrays and the userState value.
 */
namespace Client_Setup_Part_2.proptoservice1 {

	using System.Diagnostics;
	using System.Xml.Serialization;
	using System;
	using System.Web.Services.Protocols;
	using System.Web.Services;

	/// <summary>
	/// The HTTP and SOAP handling comes from SoapHttpClientProtocol. The binding attribute names
	/// the WebServicesSoap binding and its namespace, and each operation's SoapDocumentMethod
	/// attribute supplies the action and the request and response namespaces for that call.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
	[global::System.Diagnostics.DebuggerStepThroughAttribute()]
	[global::System.ComponentModel.DesignerCategoryAttribute("code")]
	[global::System.Web.Services.WebServiceBindingAttribute(Name="WebServicesSoap", Namespace="http://www.vendor.example/propto/proptoservice")]
	public class WebServices : System.Web.Services.Protocols.SoapHttpClientProtocol {

		/// <summary>
		/// There is one callback field per operation, built the first time that operation's Async
		/// method runs and reused for every later Async call. InvokeAsync uses it to deliver the
		/// finished call, which it then turns into the matching public event.
		/// </summary>
		private System.Threading.SendOrPostCallback RecordServerMachineOperationCompleted;

		private System.Threading.SendOrPostCallback GetServerMachineOperationCompleted;

		private System.Threading.SendOrPostCallback RecordWebDirOperationCompleted;

		private System.Threading.SendOrPostCallback GetWebDirOperationCompleted;

		private System.Threading.SendOrPostCallback TestOperationCompleted;

		private System.Threading.SendOrPostCallback UploadTableOperationCompleted;

		private System.Threading.SendOrPostCallback GetFileInfosOperationCompleted;

		private System.Threading.SendOrPostCallback GetFileOperationCompleted;

		private System.Threading.SendOrPostCallback GetFileSecureOperationCompleted;

		private System.Threading.SendOrPostCallback GetUpdatedRegKeyOperationCompleted;

		private System.Threading.SendOrPostCallback LogUtilityEventOperationCompleted;

		/// <summary>
		/// This flag is true once the credential choice should no longer follow the URL. The public
		/// UseDefaultCredentials setter sets it, and so does the constructor when the starting URL
		/// is not a local high-port service. While it is false, the Url setter may turn default
		/// credentials off.
		/// </summary>
		private bool useDefaultCredentialsSetExplicitly;

		/// <summary>
		/// The constructor sets Url before testing it, so the shadowing Url setter runs first while
		/// base.Url is still unset. That test returns false on the empty URL, so the setter changes
		/// nothing but the address.
		/// </summary>
		public WebServices() {
			this.Url = "http://www.vendor.example/propto/proptoservice/webservices.asmx";
			// The default address names a remote host, so this branch is not taken for it. The
			// branch is taken only for a URL on localhost with a port of 1024 or more.
			if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
				// This goes through the shadowing property, so the explicit flag is briefly set to
				// true here. The next line puts it back to false, which marks the credentials as
				// chosen by the URL and not by the caller.
				this.UseDefaultCredentials = true;
				this.useDefaultCredentialsSetExplicitly = false;
			}
			else {
				// For a non-local starting URL the credential setting is treated as the caller's.
				// Later Url changes therefore leave UseDefaultCredentials as it is.
				this.useDefaultCredentialsSetExplicitly = true;
			}
		}
		
		/// <summary>
		/// This hides the base Url so that every assignment through this class can first adjust the
		/// credential setting.
		/// </summary>
		public new string Url {
			get {
				return base.Url;
			}
			set {
				if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
							&& (this.useDefaultCredentialsSetExplicitly == false)) 
							&& (this.IsLocalFileSystemWebService(value) == false))) {
					// This writes the base property directly so the explicit flag stays false. A
					// later move back to a local URL and then away again is still handled by this
					// same rule.
					base.UseDefaultCredentials = false;
				}
				// The address is stored only after the credential check. The check has to read the
				// old base.Url before it is replaced.
				base.Url = value;
			}
		}
		
		/// <summary>
		/// This hides the base property so that any caller assignment is remembered as explicit.
		/// </summary>
		public new bool UseDefaultCredentials {
			get {
				return base.UseDefaultCredentials;
			}
			set {
				base.UseDefaultCredentials = value;
				// Once this is set, the Url setter stops changing credentials for the rest of the
				// object's life. Nothing in this class clears the flag again.
				this.useDefaultCredentialsSetExplicitly = true;
			}
		}
		
		/// <summary>
		/// This is raised only for calls started through RecordServerMachineAsync. Blocking calls
		/// and Begin/End calls never raise it. If nobody has subscribed, the outcome of the call,
		/// including any error, is dropped.
		/// </summary>
		public event RecordServerMachineCompletedEventHandler RecordServerMachineCompleted;
		
		public event GetServerMachineCompletedEventHandler GetServerMachineCompleted;
		
		public event RecordWebDirCompletedEventHandler RecordWebDirCompleted;
		
		public event GetWebDirCompletedEventHandler GetWebDirCompleted;
		
		public event TestCompletedEventHandler TestCompleted;
		
		public event UploadTableCompletedEventHandler UploadTableCompleted;
		
		public event GetFileInfosCompletedEventHandler GetFileInfosCompleted;
		
		public event GetFileCompletedEventHandler GetFileCompleted;
		
		public event GetFileSecureCompletedEventHandler GetFileSecureCompleted;
		
		public event GetUpdatedRegKeyCompletedEventHandler GetUpdatedRegKeyCompleted;
		
		public event LogUtilityEventCompletedEventHandler LogUtilityEventCompleted;
		
		/// <summary>
		/// The wrapped, literal document style sends the arguments as child elements of a single
		/// request element named after the operation, in the order of the object array.
		/// </summary>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/propto/proptoservice/RecordServerMachine", RequestNamespace="http://www.vendor.example/propto/proptoservice", ResponseNamespace="http://www.vendor.example/propto/proptoservice", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void RecordServerMachine(string host, string servername) {
			// The operation name given to Invoke must match this method's name, because the base
			// class reads the SOAP attributes from the method with that name. The call blocks
			// until the reply arrives, and any fault or transport error is thrown to the caller.
			// There is no return value to read.
			this.Invoke("RecordServerMachine", new object[] {
						host,
						servername});
		}
		
		/// <summary>
		/// This starts the same request without blocking. The callback runs when the reply arrives,
		/// and asyncState is handed back in the returned IAsyncResult.
		/// </summary>
		public System.IAsyncResult BeginRecordServerMachine(string host, string servername, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("RecordServerMachine", new object[] {
						host,
						servername}, callback, asyncState);
		}
		
		/// <summary>
		/// This must be given the IAsyncResult returned by BeginRecordServerMachine. It waits if
		/// the call has not finished yet, and it rethrows any error from the call.
		/// </summary>
		public void EndRecordServerMachine(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}
		
		public void RecordServerMachineAsync(string host, string servername) {
			// Passing null as userState means the call cannot be singled out later through
			// CancelAsync.
			this.RecordServerMachineAsync(host, servername, null);
		}
		
		public void RecordServerMachineAsync(string host, string servername, object userState) {
			// The callback delegate is created once and cached. Every later Async call of this
			// operation reuses the same delegate object.
			if ((this.RecordServerMachineOperationCompleted == null)) {
				this.RecordServerMachineOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRecordServerMachineOperationCompleted);
			}
			// InvokeAsync returns at once. userState travels with the request and comes back in
			// the completion arguments, which lets a handler tell concurrent calls apart.
			this.InvokeAsync("RecordServerMachine", new object[] {
						host,
						servername}, this.RecordServerMachineOperationCompleted, userState);
		}
		
		/// <summary>
		/// arg is the InvokeCompletedEventArgs built by the base class. The cast is done only when
		/// a handler exists, so unobserved completions do no extra work.
		/// </summary>
		private void OnRecordServerMachineOperationCompleted(object arg) {
			if ((this.RecordServerMachineCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				// A void operation has no result, so only the error, the cancelled state and the
				// user state are passed on, in plain AsyncCompletedEventArgs.
				this.RecordServerMachineCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		/// <summary>
		/// This is a request-response operation with one string argument. The reply carries a
		/// single string value.
		/// </summary>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/propto/proptoservice/GetServerMachine", RequestNamespace="http://www.vendor.example/propto/proptoservice", ResponseNamespace="http://www.vendor.example/propto/proptoservice", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public string GetServerMachine(string host) {
			object[] results = this.Invoke("GetServerMachine", new object[] {
						host});
			// The wrapped response element yields one value, at index 0, and it is cast to string.
			// An element missing from the reply comes through as null and is not checked here.
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BeginGetServerMachine(string host, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetServerMachine", new object[] {
						host}, callback, asyncState);
		}
		
		/// <summary>
		/// This reads the same single result that the blocking call reads, after EndInvoke has
		/// waited for the call and rethrown any error.
		/// </summary>
		public string EndGetServerMachine(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		public void GetServerMachineAsync(string host) {
			this.GetServerMachineAsync(host, null);
		}
		
		public void GetServerMachineAsync(string host, object userState) {
			if ((this.GetServerMachineOperationCompleted == null)) {
				this.GetServerMachineOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetServerMachineOperationCompleted);
			}
			this.InvokeAsync("GetServerMachine", new object[] {
						host}, this.GetServerMachineOperationCompleted, userState);
		}
		
		private void OnGetServerMachineOperationCompleted(object arg) {
			if ((this.GetServerMachineCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				// Unlike the void operations, this passes the whole Results array to the typed
				// event arguments, which read the reply value from it. Error and Cancelled travel
				// alongside, so a handler should check Error before using the result.
				this.GetServerMachineCompleted(this, new GetServerMachineCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/propto/proptoservice/RecordWebDir", RequestNamespace="http://www.vendor.example/propto/proptoservice", ResponseNamespace="http://www.vendor.example/propto/proptoservice", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void RecordWebDir(string host, string dir) {
			// The arguments are host and then dir, in the order the service expects its request
			// elements.
			this.Invoke("RecordWebDir", new object[] {
						host,
						dir});
		}
		
		public System.IAsyncResult BeginRecordWebDir(string host, string dir, System.AsyncCallback callback, object asyncState) {
			// This is the non-blocking form of RecordWebDir. EndRecordWebDir must later be called
			// with the returned handle so that errors are seen.
			return this.BeginInvoke("RecordWebDir", new object[] {
						host,
						dir}, callback, asyncState);
		}
		
		public void EndRecordWebDir(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}
		
		public void RecordWebDirAsync(string host, string dir) {
			this.RecordWebDirAsync(host, dir, null);
		}
		
		public void RecordWebDirAsync(string host, string dir, object userState) {
			if ((this.RecordWebDirOperationCompleted == null)) {
				this.RecordWebDirOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRecordWebDirOperationCompleted);
			}
			this.InvokeAsync("RecordWebDir", new object[] {
						host,
						dir}, this.RecordWebDirOperationCompleted, userState);
		}
		
		private void OnRecordWebDirOperationCompleted(object arg) {
			if ((this.RecordWebDirCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.RecordWebDirCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/propto/proptoservice/GetWebDir", RequestNamespace="http://www.vendor.example/propto/proptoservice", ResponseNamespace="http://www.vendor.example/propto/proptoservice", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public string GetWebDir(string host) {
			object[] results = this.Invoke("GetWebDir", new object[] {
						host});
			// The value is cast to string just as in GetServerMachine. A reply that does not carry
			// a string here makes the cast throw InvalidCastException.
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BeginGetWebDir(string host, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetWebDir", new object[] {
						host}, callback, asyncState);
		}
		
		public string EndGetWebDir(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		public void GetWebDirAsync(string host) {
			this.GetWebDirAsync(host, null);
		}
		
		public void GetWebDirAsync(string host, object userState) {
			if ((this.GetWebDirOperationCompleted == null)) {
				this.GetWebDirOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetWebDirOperationCompleted);
			}
			this.InvokeAsync("GetWebDir", new object[] {
						host}, this.GetWebDirOperationCompleted, userState);
		}
		
		private void OnGetWebDirOperationCompleted(object arg) {
			if ((this.GetWebDirCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				// The full Results array is passed on so the typed arguments can read the
				// directory string.
				this.GetWebDirCompleted(this, new GetWebDirCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/propto/proptoservice/Test", RequestNamespace="http://www.vendor.example/propto/proptoservice", ResponseNamespace="http://www.vendor.example/propto/proptoservice", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public string Test() {
			// The operation takes no arguments, so an empty array is sent. The request element
			// then has no children, and the reply still carries one string at index 0.
			object[] results = this.Invoke("Test", new object[0]);
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BeginTest(System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("Test", new object[0], callback, asyncState);
		}
		
		public string EndTest(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		public void TestAsync() {
			this.TestAsync(null);
		}
		
		public void TestAsync(object userState) {
			if ((this.TestOperationCompleted == null)) {
				this.TestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTestOperationCompleted);
			}
			// This uses the same empty argument array as the blocking call. userState is the only
			// per-call data.
			this.InvokeAsync("Test", new object[0], this.TestOperationCompleted, userState);
		}
		
		private void OnTestOperationCompleted(object arg) {
			if ((this.TestCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.TestCompleted(this, new TestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		/// <summary>
		/// compressedtable is sent as base64 text inside its element, as its XmlElement attribute
		/// states. A null array is handed to the serializer unchanged.
		/// </summary>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/propto/proptoservice/UploadTable", RequestNamespace="http://www.vendor.example/propto/proptoservice", ResponseNamespace="http://www.vendor.example/propto/proptoservice", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void UploadTable(string compname, string tablename, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] compressedtable) {
			// The three values are placed in the order compname, tablename, compressedtable.
			// Reordering them would send each value under the wrong request element.
			this.Invoke("UploadTable", new object[] {
						compname,
						tablename,
						compressedtable});
		}
		
		public System.IAsyncResult BeginUploadTable(string compname, string tablename, byte[] compressedtable, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("UploadTable", new object[] {
						compname,
						tablename,
						compressedtable}, callback, asyncState);
		}
		
		public void EndUploadTable(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}
		
		public void UploadTableAsync(string compname, string tablename, byte[] compressedtable) {
			this.UploadTableAsync(compname, tablename, compressedtable, null);
		}
		
		public void UploadTableAsync(string compname, string tablename, byte[] compressedtable, object userState) {
			if ((this.UploadTableOperationCompleted == null)) {
				this.UploadTableOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUploadTableOperationCompleted);
			}
			// The byte array is captured in the argument array when the call starts, so it is the
			// caller's array that reaches the serializer.
			this.InvokeAsync("UploadTable", new object[] {
						compname,
						tablename,
						compressedtable}, this.UploadTableOperationCompleted, userState);
		}
		
		private void OnUploadTableOperationCompleted(object arg) {
			if ((this.UploadTableCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				// The upload returns nothing, so a handler learns only whether the upload
				// succeeded, failed or was cancelled.
				this.UploadTableCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		/// <summary>
		/// This sends a product name and a code, and the reply is an array of SerFileInfo items.
		/// </summary>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/propto/proptoservice/GetFileInfos", RequestNamespace="http://www.vendor.example/propto/proptoservice", ResponseNamespace="http://www.vendor.example/propto/proptoservice", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public SerFileInfo[] GetFileInfos(string productname, string regcode) {
			object[] results = this.Invoke("GetFileInfos", new object[] {
						productname,
						regcode});
			// results[0] is cast to an array of SerFileInfo. If the reply has no items the result
			// may be empty or null, so callers should handle both.
			return ((SerFileInfo[])(results[0]));
		}
		
		public System.IAsyncResult BeginGetFileInfos(string productname, string regcode, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetFileInfos", new object[] {
						productname,
						regcode}, callback, asyncState);
		}
		
		public SerFileInfo[] EndGetFileInfos(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((SerFileInfo[])(results[0]));
		}
		
		public void GetFileInfosAsync(string productname, string regcode) {
			this.GetFileInfosAsync(productname, regcode, null);
		}
		
		public void GetFileInfosAsync(string productname, string regcode, object userState) {
			if ((this.GetFileInfosOperationCompleted == null)) {
				this.GetFileInfosOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetFileInfosOperationCompleted);
			}
			this.InvokeAsync("GetFileInfos", new object[] {
						productname,
						regcode}, this.GetFileInfosOperationCompleted, userState);
		}
		
		private void OnGetFileInfosOperationCompleted(object arg) {
			if ((this.GetFileInfosCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				// The typed arguments receive the Results array. The file list sits at index 0 in
				// the same way as for the blocking call.
				this.GetFileInfosCompleted(this, new GetFileInfosCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		/// <summary>
		/// The reply element is read as base64 text and decoded into the returned byte array, as
		/// the return attribute states.
		/// </summary>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/propto/proptoservice/GetFile", RequestNamespace="http://www.vendor.example/propto/proptoservice", ResponseNamespace="http://www.vendor.example/propto/proptoservice", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
		public byte[] GetFile(string productname, string filename) {
			object[] results = this.Invoke("GetFile", new object[] {
						productname,
						filename});
			// The decoded bytes are returned unchanged. A missing element gives null and not an
			// empty array.
			return ((byte[])(results[0]));
		}
		
		public System.IAsyncResult BeginGetFile(string productname, string filename, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetFile", new object[] {
						productname,
						filename}, callback, asyncState);
		}
		
		public byte[] EndGetFile(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((byte[])(results[0]));
		}
		
		public void GetFileAsync(string productname, string filename) {
			this.GetFileAsync(productname, filename, null);
		}
		
		public void GetFileAsync(string productname, string filename, object userState) {
			if ((this.GetFileOperationCompleted == null)) {
				this.GetFileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetFileOperationCompleted);
			}
			this.InvokeAsync("GetFile", new object[] {
						productname,
						filename}, this.GetFileOperationCompleted, userState);
		}
		
		private void OnGetFileOperationCompleted(object arg) {
			if ((this.GetFileCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetFileCompleted(this, new GetFileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/propto/proptoservice/GetFileSecure", RequestNamespace="http://www.vendor.example/propto/proptoservice", ResponseNamespace="http://www.vendor.example/propto/proptoservice", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
		public byte[] GetFileSecure(string productname, string filename, string reg) {
			// This is the same as GetFile but with a third string, reg, sent after filename. The
			// reply is decoded from base64 in the same way.
			object[] results = this.Invoke("GetFileSecure", new object[] {
						productname,
						filename,
						reg});
			return ((byte[])(results[0]));
		}
		
		public System.IAsyncResult BeginGetFileSecure(string productname, string filename, string reg, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetFileSecure", new object[] {
						productname,
						filename,
						reg}, callback, asyncState);
		}
		
		public byte[] EndGetFileSecure(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((byte[])(results[0]));
		}
		
		public void GetFileSecureAsync(string productname, string filename, string reg) {
			this.GetFileSecureAsync(productname, filename, reg, null);
		}
		
		public void GetFileSecureAsync(string productname, string filename, string reg, object userState) {
			if ((this.GetFileSecureOperationCompleted == null)) {
				this.GetFileSecureOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetFileSecureOperationCompleted);
			}
			this.InvokeAsync("GetFileSecure", new object[] {
						productname,
						filename,
						reg}, this.GetFileSecureOperationCompleted, userState);
		}
		
		private void OnGetFileSecureOperationCompleted(object arg) {
			if ((this.GetFileSecureCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				// The byte array result reaches handlers through Results, just as in
				// OnGetFileOperationCompleted.
				this.GetFileSecureCompleted(this, new GetFileSecureCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/propto/proptoservice/GetUpdatedRegKey", RequestNamespace="http://www.vendor.example/propto/proptoservice", ResponseNamespace="http://www.vendor.example/propto/proptoservice", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public string GetUpdatedRegKey(string secureKey, int companyID) {
			// companyID is an int, so it is boxed in the object array and written as an integer
			// element in the request.
			object[] results = this.Invoke("GetUpdatedRegKey", new object[] {
						secureKey,
						companyID});
			// The reply is a single string read from index 0.
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BeginGetUpdatedRegKey(string secureKey, int companyID, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetUpdatedRegKey", new object[] {
						secureKey,
						companyID}, callback, asyncState);
		}
		
		public string EndGetUpdatedRegKey(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		public void GetUpdatedRegKeyAsync(string secureKey, int companyID) {
			this.GetUpdatedRegKeyAsync(secureKey, companyID, null);
		}
		
		public void GetUpdatedRegKeyAsync(string secureKey, int companyID, object userState) {
			if ((this.GetUpdatedRegKeyOperationCompleted == null)) {
				this.GetUpdatedRegKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUpdatedRegKeyOperationCompleted);
			}
			this.InvokeAsync("GetUpdatedRegKey", new object[] {
						secureKey,
						companyID}, this.GetUpdatedRegKeyOperationCompleted, userState);
		}
		
		private void OnGetUpdatedRegKeyOperationCompleted(object arg) {
			if ((this.GetUpdatedRegKeyCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetUpdatedRegKeyCompleted(this, new GetUpdatedRegKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/propto/proptoservice/LogUtilityEvent", RequestNamespace="http://www.vendor.example/propto/proptoservice", ResponseNamespace="http://www.vendor.example/propto/proptoservice", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void LogUtilityEvent(string companyname, string regkey, string eventtype, string eventnotes, string exceptiontext) {
			// All five strings are sent in this order. Any of them may be null, and the serializer
			// receives it as it is.
			this.Invoke("LogUtilityEvent", new object[] {
						companyname,
						regkey,
						eventtype,
						eventnotes,
						exceptiontext});
		}
		
		public System.IAsyncResult BeginLogUtilityEvent(string companyname, string regkey, string eventtype, string eventnotes, string exceptiontext, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("LogUtilityEvent", new object[] {
						companyname,
						regkey,
						eventtype,
						eventnotes,
						exceptiontext}, callback, asyncState);
		}
		
		public void EndLogUtilityEvent(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}
		
		public void LogUtilityEventAsync(string companyname, string regkey, string eventtype, string eventnotes, string exceptiontext) {
			this.LogUtilityEventAsync(companyname, regkey, eventtype, eventnotes, exceptiontext, null);
		}
		
		public void LogUtilityEventAsync(string companyname, string regkey, string eventtype, string eventnotes, string exceptiontext, object userState) {
			if ((this.LogUtilityEventOperationCompleted == null)) {
				this.LogUtilityEventOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLogUtilityEventOperationCompleted);
			}
			// This sends the same five values as the blocking call. The only difference is that
			// the outcome arrives through LogUtilityEventCompleted, if anyone has subscribed.
			this.InvokeAsync("LogUtilityEvent", new object[] {
						companyname,
						regkey,
						eventtype,
						eventnotes,
						exceptiontext}, this.LogUtilityEventOperationCompleted, userState);
		}
		
		private void OnLogUtilityEventOperationCompleted(object arg) {
			if ((this.LogUtilityEventCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				// Failures of a logging call started this way show up only in the Error property
				// of these arguments. They are not thrown.
				this.LogUtilityEventCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		/// <summary>
		/// This forwards to the base class. Only calls started through an Async method with this
		/// same userState are affected, so a call started with a null userState cannot be picked
		/// out this way.
		/// </summary>
		public new void CancelAsync(object userState) {
			base.CancelAsync(userState);
		}
		
		/// <summary>
		/// A URL counts as local only when it names the host localhost with a port of 1024 or
		/// higher. This result drives the credential rules in the constructor and in the Url
		/// setter.
		/// </summary>
		private bool IsLocalFileSystemWebService(string url) {
			// A null or empty URL counts as not local, which is the case for the first test in the
			// constructor.
			if (((url == null) 
						|| (url == string.Empty))) {
				return false;
			}
			// Uri(string) needs an absolute address and throws UriFormatException for a relative
			// or malformed one, so such a Url value fails here before it is stored.
			System.Uri wsUri = new System.Uri(url);
			if (((wsUri.Port >= 1024) 
						&& (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
				return true;
			}
			return false;
		}
	}
}
