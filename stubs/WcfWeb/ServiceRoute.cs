// Stand-in for the WCF REST hosting route (System.ServiceModel.Activation), which Mono lacks.
// A request under the route's prefix goes to the service method whose [WebInvoke] Method and
// UriTemplate match (literal segments, or {name} bound to a string parameter); a Stream parameter
// gets the request body. The result is written as JSON with DataContractJsonSerializer. An
// exception goes to the service's IErrorHandler attributes (HandleError, then the fault they
// provide) and ends in an error status.
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Json;
using Message = System.ServiceModel.Channels.Message;
using MessageVersion = System.ServiceModel.Channels.MessageVersion;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Routing;

namespace System.ServiceModel.Activation
{
    /// <summary>
    /// Empty in this stub, and the ServiceRoute constructor ignores it; in WCF this factory creates
    /// the WebServiceHost that serves requests on the route.
    /// </summary>
    public class WebServiceHostFactory
    {
    }

    public class ServiceRoute : RouteBase
    {
        private readonly string _prefix;
        private readonly Type _serviceType;

        public ServiceRoute(string routePrefix, WebServiceHostFactory factory, Type serviceType)
        {
            _prefix = routePrefix.Trim('/');
            _serviceType = serviceType;
        }

        public override RouteData GetRouteData(HttpContextBase httpContext)
        {
            string path = httpContext.Request.AppRelativeCurrentExecutionFilePath.TrimStart('~').Trim('/');
            if (!path.Equals(_prefix, StringComparison.OrdinalIgnoreCase) && !path.StartsWith(_prefix + "/", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return new RouteData(this, new Handler(_serviceType, path.Substring(_prefix.Length).Trim('/')));
        }

        public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
        {
            return null;
        }

        private class Handler : IRouteHandler, IHttpHandler
        {
            private readonly Type _serviceType;
            private readonly string _rest;

            public Handler(Type serviceType, string rest)
            {
                _serviceType = serviceType;
                _rest = rest;
            }

            public bool IsReusable
            {
                get { return false; }
            }

            public IHttpHandler GetHttpHandler(RequestContext requestContext)
            {
                return this;
            }

            public void ProcessRequest(HttpContext context)
            {
                HttpResponse response = context.Response;
                response.ContentType = "application/json; charset=utf-8";
                foreach (MethodInfo method in _serviceType.GetMethods())
                {
                    var invoke = method.GetCustomAttribute<WebInvokeAttribute>();
                    object[] args;
                    if (invoke != null && string.Equals(invoke.Method ?? "POST", context.Request.HttpMethod, StringComparison.OrdinalIgnoreCase)
                        && Match(invoke.UriTemplate ?? "", method, context.Request.InputStream, out args))
                    {
                        Invoke(method, args, response);
                        return;
                    }
                }
                response.StatusCode = (int)HttpStatusCode.NotFound;
                response.Write("{\"status\":\"error\",\"message\":\"Endpoint not found.\"}");
            }

            private bool Match(string template, MethodInfo method, Stream body, out object[] args)
            {
                // Drops the query part of the template, so query-string values are never bound to
                // parameters here, unlike WCF, where UriTemplate variables in the query also bind.
                string[] want = template.Split('?')[0].Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                string[] have = _rest.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                ParameterInfo[] parameters = method.GetParameters();
                args = new object[parameters.Length];
                if (want.Length != have.Length)
                {
                    return false;
                }
                for (int i = 0; i < want.Length; i++)
                {
                    if (want[i].StartsWith("{") && want[i].EndsWith("}"))
                    {
                        string name = want[i].Substring(1, want[i].Length - 2);
                        ParameterInfo p = parameters.First(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                        args[p.Position] = HttpUtility.UrlDecode(have[i]);
                    }
                    else if (!want[i].Equals(have[i], StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
                foreach (ParameterInfo p in parameters.Where(x => x.ParameterType == typeof(Stream)))
                {
                    args[p.Position] = body;
                }
                return true;
            }

            private void Invoke(MethodInfo method, object[] args, HttpResponse response)
            {
                WebOperationContext.Current = new WebOperationContext();
                try
                {
                    object result = method.Invoke(Activator.CreateInstance(_serviceType), args);
                    response.StatusCode = (int)WebOperationContext.Current.OutgoingResponse.StatusCode;
                    if (method.ReturnType != typeof(void))
                    {
                        new DataContractJsonSerializer(method.ReturnType).WriteObject(response.OutputStream, result);
                    }
                }
                catch (Exception ex)
                {
                    Exception error = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                    Message fault = null;
                    foreach (IErrorHandler handler in _serviceType.GetCustomAttributes(true).OfType<IErrorHandler>())
                    {
                        handler.HandleError(error);
                        handler.ProvideFault(error, MessageVersion.None, ref fault);
                    }
                    response.StatusCode = (int)WebOperationContext.Current.OutgoingResponse.StatusCode;
                    if (fault != null)
                    {
                        using (var writer = JsonReaderWriterFactory.CreateJsonWriter(response.OutputStream))
                        {
                            fault.WriteBodyContents(writer);
                        }
                    }
                }
            }
        }
    }
}
