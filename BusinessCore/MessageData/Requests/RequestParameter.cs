using System.Runtime.Serialization;

namespace TELTATRA.BusinessCore.MessageData.Requests
{
    /// <summary>
    /// Wraps a single value so that it can travel as a gRPC message.
    /// </summary>
    [DataContract]
    public class RequestParameter<T>
    {
        public RequestParameter()
        {
        }

        public RequestParameter(T parameter)
        {
            Parameter = parameter;
        }

        [DataMember(Order = 1)]
        public T Parameter { get; set; }

        public static implicit operator RequestParameter<T>(T parameter) => new RequestParameter<T>(parameter);
    }
}
