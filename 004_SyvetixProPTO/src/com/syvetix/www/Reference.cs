namespace Syvetix.ProPTO.com.syvetix.www {

	using System.Diagnostics;
	using System.Xml.Serialization;
	using System;
	using System.Web.Services.Protocols;
	using System.Web.Services;

	/// <summary>
	/// Proxy of the maker's registration service (the licence check). Its address is the maker's
	/// own; the client has no other.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
	[global::System.Diagnostics.DebuggerStepThroughAttribute()]
	[global::System.ComponentModel.DesignerCategoryAttribute("code")]
	[global::System.Web.Services.WebServiceBindingAttribute(Name="GSServiceSoap", Namespace="http://www.vendor.example/gsservice")]
	public class GSService : System.Web.Services.Protocols.SoapHttpClientProtocol {

		public GSService() {
			this.Url = "http://www.vendor.example/gsservice/gsservice.asmx";
		}

		/// <summary>
		/// The registration the service holds for a key: company, employee limit and expiry, or an
		/// error text.
		/// </summary>
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/gsservice/GetProRegistrationInfo", RequestNamespace="http://www.vendor.example/gsservice", ResponseNamespace="http://www.vendor.example/gsservice", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public ServiceProRegistrationInfo GetProRegistrationInfo(string webKey, string regKey) {
			object[] results = this.Invoke("GetProRegistrationInfo", new object[] {
						webKey,
						regKey});
			return ((ServiceProRegistrationInfo)(results[0]));
		}
	}

	/// <remarks>
	/// A registration as the service returns it. The client keeps the last one in RegInfo.dat.
	/// errorstring is null for a good registration.
	/// </remarks>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.vendor.example/gsservice")]
	public class ServiceProRegistrationInfo {

		public int companyid;

		public string regkey;

		public int maxemps;

		public System.DateTime expires;

		public string errorstring;
	}
}
