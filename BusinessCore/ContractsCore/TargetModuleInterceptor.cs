using Grpc.Core;
using Grpc.Core.Interceptors;
using TELTATRA.BusinessCore.Interfaces;

namespace TELTATRA.ContractsCore.Interceptors
{
    /// <summary>
    /// The module of a runtime that a call is meant for.
    /// </summary>
    public class ModuleInformation
    {
        public string Type { get; set; }
    }

    /// <summary>
    /// Sends the target module's type with every call, so that a runtime can hand the call to that
    /// module.
    /// </summary>
    public class TargetModuleInterceptor : Interceptor
    {
        public const string ModuleTypeHeader = "target-module-type";

        private readonly ModuleInformation _moduleInformation;
        private readonly ILogger _logger;

        public TargetModuleInterceptor(ModuleInformation moduleInformation, ILogger logger)
        {
            _moduleInformation = moduleInformation;
            _logger = logger;
        }

        public override AsyncUnaryCall<TResponse> AsyncUnaryCall<TRequest, TResponse>(TRequest request,
            ClientInterceptorContext<TRequest, TResponse> context, AsyncUnaryCallContinuation<TRequest, TResponse> continuation)
        {
            return continuation(request, WithModuleType(context));
        }

        public override TResponse BlockingUnaryCall<TRequest, TResponse>(TRequest request,
            ClientInterceptorContext<TRequest, TResponse> context, BlockingUnaryCallContinuation<TRequest, TResponse> continuation)
        {
            return continuation(request, WithModuleType(context));
        }

        private ClientInterceptorContext<TRequest, TResponse> WithModuleType<TRequest, TResponse>(
            ClientInterceptorContext<TRequest, TResponse> context)
            where TRequest : class where TResponse : class
        {
            var headers = context.Options.Headers ?? new Metadata();
            headers.Add(ModuleTypeHeader, _moduleInformation.Type);
            return new ClientInterceptorContext<TRequest, TResponse>(context.Method, context.Host,
                context.Options.WithHeaders(headers));
        }
    }
}
