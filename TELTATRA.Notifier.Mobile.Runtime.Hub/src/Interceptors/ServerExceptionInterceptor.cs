/*
 * Wraps all four gRPC server call kinds (unary, client streaming, server streaming and duplex) so
 * that any exception from the handler chain is logged and then rethrown to the caller as an
 * RpcException with status Internal. Each override hands the call to the base Interceptor, which
 * invokes the continuation. Only the catch path adds behavior, so successful calls and their
 * results pass through unchanged.
 */
using System;
using System.Threading.Tasks;
using Grpc.Core;
using Grpc.Core.Interceptors;
using TELTATRA.BusinessCore.Interfaces;

namespace TELTATRA.Notifier.Mobile.Runtime.Hub.Interceptors
{
    public class ServerExceptionInterceptor : Interceptor
    {
        /// <summary>
        /// Injected logger that receives each caught exception together with the composed message
        /// before the RpcException is thrown.
        /// </summary>
        private readonly ILogger _logger;

        public ServerExceptionInterceptor(ILogger logger)
        {
            _logger = logger;
        }

        public override async Task<TResponse> UnaryServerHandler<TRequest, TResponse>(TRequest request, ServerCallContext context, UnaryServerMethod<TRequest, TResponse> continuation)
        {
            try
            {
                // Awaiting inside the try lets faults from the asynchronous handler, not only
                // synchronous throws, reach the catch below.
                return await base.UnaryServerHandler(request, context, continuation).ConfigureAwait(false);
            }
            catch(Exception exception)
            {
                // context.Method is the full gRPC method path, so a handler for /pkg.Service/Send
                // failing with "timeout" yields "There was an error executing /pkg.Service/Send on
                // Server: timeout". The same text is logged and sent to the client.
                var errorMessage = $"There was an error executing {context.Method} on Server: {exception.Message}";
                _logger.LogException(exception, message: errorMessage);
                // Any exception, including an RpcException the handler raised with its own status,
                // is replaced by status Internal. Clients therefore see only Internal plus the
                // message, and the original stack trace stays in the log.
                throw new RpcException(new Status(StatusCode.Internal, errorMessage));
            }
        }
        public override async Task<TResponse> ClientStreamingServerHandler<TRequest, TResponse>(IAsyncStreamReader<TRequest> requestStream, ServerCallContext context, ClientStreamingServerMethod<TRequest, TResponse> continuation)
        {
            try
            {
                // The client-streaming, duplex and server-streaming overrides repeat the unary
                // pattern, so every call kind reports failures in the same form.
                return await base.ClientStreamingServerHandler(requestStream,context, continuation);
            }
            catch(Exception exception)
            {
                var errorMessage = $"There was an error executing {context.Method} on Server: {exception.Message}";
                _logger.LogException(exception, message: errorMessage);
                throw new RpcException(new Status(StatusCode.Internal, errorMessage));
            }
        }
        public override async Task DuplexStreamingServerHandler<TRequest, TResponse>(IAsyncStreamReader<TRequest> requestStream, IServerStreamWriter<TResponse> responseStream, ServerCallContext context, DuplexStreamingServerMethod<TRequest, TResponse> continuation)
        {
            try
            {
                await base.DuplexStreamingServerHandler(requestStream, responseStream,context, continuation);
            }
            catch(Exception exception)
            {
                var errorMessage = $"There was an error executing {context.Method} on Server: {exception.Message}";
                _logger.LogException(exception, message: errorMessage);
                throw new RpcException(new Status(StatusCode.Internal, errorMessage));
            }
        }
        public override async Task ServerStreamingServerHandler<TRequest, TResponse>(TRequest request, IServerStreamWriter<TResponse> responseStream, ServerCallContext context, ServerStreamingServerMethod<TRequest, TResponse> continuation)
        {
            try
            {
                await base.ServerStreamingServerHandler(request, responseStream, context, continuation);
            }
            catch(Exception exception)
            {
                var errorMessage = $"There was an error executing {context.Method} on Server: {exception.Message}";
                _logger.LogException(exception, message: errorMessage);
                throw new RpcException(new Status(StatusCode.Internal, errorMessage));
            }
        }
    }
}
