// Stand-in for the WCF web programming model (System.ServiceModel.Web), which Mono cannot host:
// only the members the REST services call. The service methods set Format and StatusCode here.
using System;
using System.Net;

namespace System.ServiceModel.Web
{
    public enum WebMessageFormat
    {
        Xml,
        Json
    }

    /// <summary>Marks a service method with its HTTP method and URI template.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class WebInvokeAttribute : Attribute
    {
        public string Method { get; set; }
        public string UriTemplate { get; set; }
    }

    public class OutgoingWebResponseContext
    {
        public WebMessageFormat Format { get; set; }
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;
    }

    /// <summary>A new context is current for each call the route makes (and on first use on a thread).</summary>
    public class WebOperationContext
    {
        [ThreadStatic]
        private static WebOperationContext _current;

        public static WebOperationContext Current
        {
            get { return _current ?? (_current = new WebOperationContext()); }
            internal set { _current = value; }
        }

        public OutgoingWebResponseContext OutgoingResponse { get; } = new OutgoingWebResponseContext();
    }
}
