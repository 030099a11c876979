// Stand-in for the package protobuf-net.Grpc.Native, which is not served here: binds a code-first
// service to a Grpc.Core server through protobuf-net.Grpc's ServerBinder.
using System.Collections.Generic;
using Grpc.Core;
using Grpc.Core.Interceptors;
using ProtoBuf.Grpc.Configuration;

namespace ProtoBuf.Grpc.Server
{
    public static class ServicesExtensions
    {
        /// <summary>
        /// Adds every operation of the service's code-first contracts, each call passing through the
        /// interceptors (the first one outermost); answers the number of operations bound.
        /// </summary>
        public static int AddCodeFirst<TService>(this global::Grpc.Core.Server.ServiceDefinitionCollection services,
            TService service, BinderConfiguration binderConfiguration = null, IEnumerable<Interceptor> interceptors = null)
            where TService : class
        {
            var builder = ServerServiceDefinition.CreateBuilder();
            var count = new Binder().Bind(builder, binderConfiguration, service);
            var definition = builder.Build();
            if (interceptors != null) definition = definition.Intercept(new List<Interceptor>(interceptors).ToArray());

            services.Add(definition);
            return count;
        }

        private sealed class Binder : ServerBinder
        {
            protected override bool TryBind<TService, TRequest, TResponse>(ServiceBindContext bindContext,
                Method<TRequest, TResponse> method, MethodStub<TService> stub)
            {
                var builder = (ServerServiceDefinition.Builder)bindContext.State;
                switch (method.Type)
                {
                    case MethodType.Unary:
                        builder.AddMethod(method, stub.CreateDelegate<UnaryServerMethod<TRequest, TResponse>>());
                        return true;
                    case MethodType.ClientStreaming:
                        builder.AddMethod(method, stub.CreateDelegate<ClientStreamingServerMethod<TRequest, TResponse>>());
                        return true;
                    case MethodType.ServerStreaming:
                        builder.AddMethod(method, stub.CreateDelegate<ServerStreamingServerMethod<TRequest, TResponse>>());
                        return true;
                    case MethodType.DuplexStreaming:
                        builder.AddMethod(method, stub.CreateDelegate<DuplexStreamingServerMethod<TRequest, TResponse>>());
                        return true;
                    default:
                        return false;
                }
            }
        }
    }
}
