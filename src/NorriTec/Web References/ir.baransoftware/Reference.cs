//------------------------------------------------------------------------------
// The client proxy of the update service, as a web reference makes it, with the one call that
// the updater makes. Its address is the appSettings entry NorriTec_ir_baransoftware_WebService2 of the
// program's config file, or the address below where none is set.
//------------------------------------------------------------------------------
using System.Configuration;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace NorriTec.ir.baransoftware
{
    [WebServiceBinding(Name = "WebService2Soap", Namespace = "http://tempuri.org/")]
    public partial class WebService2 : SoapHttpClientProtocol
    {
        public WebService2()
        {
            string url = ConfigurationManager.AppSettings["NorriTec_ir_baransoftware_WebService2"];
            this.Url = string.IsNullOrEmpty(url) ? "http://dl.updates.example/WebService2.asmx" : url;
        }

        [SoapDocumentMethod("http://tempuri.org/Get_VersionLists", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public UpdateBradetoInfo Get_VersionLists(string PackageNumber, string Version, int AppVersion)
        {
            object[] results = this.Invoke("Get_VersionLists", new object[] { PackageNumber, Version, AppVersion });
            return (UpdateBradetoInfo)results[0];
        }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public partial class UpdateBradetoInfo
    {
        public string[] Versions { get; set; }
        public string Message { get; set; }
        public string URL1 { get; set; }
        public string URL2 { get; set; }
    }
}
