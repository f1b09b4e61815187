/*
 * Turns any exception a REST service leaves unhandled into a logged error and a 500 reply. The
 * reply's JSON body has status error and a fixed message. Placed on a service class it acts as a
 * service behavior, and ApplyDispatchBehavior adds it as an error handler to each channel
 * dispatcher of the host.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using RegistrationSystem.REST.Common;
using Wshelper.Logging;

namespace RegistrationSystem.REST.ErrorHandlers
{
    /// <summary>
    /// 服务未捕获的异常：记日志，回 500 和 JSON 错误信息
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationErrorHandlerAttribute : Attribute, IServiceBehavior, IErrorHandler
    {
        public bool HandleError(Exception error)
        {
            // Needs LoggerFactory.SetCurrent to have run. Returning true tells WCF the error is
            // handled, so the session and instance context are not aborted.
            LoggerFactory.CreateLog().Error("REST", error);
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            var body = new ResponseResultData { status = "error", message = "服务器错误,请稍后再试!" };
            // The exception text never reaches the client; only this fixed body is sent.
            fault = Message.CreateMessage(version, "", body, new DataContractJsonSerializer(typeof(ResponseResultData)));
            WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }
}
