using System;
using System.Runtime.Serialization;

namespace TELTATRA.BusinessCore.MessageData
{
    /// <summary>
    /// Outcome of an operation: whether it succeeded and, when not, why.
    /// </summary>
    [DataContract]
    public class GenericResult
    {
        public GenericResult()
        {
        }

        public GenericResult(bool succeeded)
        {
            Succeeded = succeeded;
        }

        public GenericResult(string error) : this(false, error)
        {
        }

        public GenericResult(bool succeeded, string error)
        {
            Succeeded = succeeded;
            Error = error;
        }

        public GenericResult(Exception exception) : this(false, exception?.Message)
        {
        }

        /// <summary>
        /// Copies the outcome of another result, e.g. a failed step of a longer operation.
        /// </summary>
        public GenericResult(GenericResult result) : this(result.Succeeded, result.Error)
        {
        }

        [DataMember(Order = 1)]
        public bool Succeeded { get; set; }

        [DataMember(Order = 2)]
        public string Error { get; set; }
    }

    /// <summary>
    /// A result carrying a value. protobuf-net serializes only the members a type declares, so the
    /// outcome members are declared again here and forwarded to the base.
    /// </summary>
    [DataContract]
    public class GenericResult<T> : GenericResult
    {
        public GenericResult()
        {
        }

        public GenericResult(T result) : base(true)
        {
            Result = result;
        }

        public GenericResult(bool succeeded, string error) : base(succeeded, error)
        {
        }

        public GenericResult(GenericResult result) : base(result)
        {
        }

        [DataMember(Order = 1)]
        public new bool Succeeded { get => base.Succeeded; set => base.Succeeded = value; }

        [DataMember(Order = 2)]
        public new string Error { get => base.Error; set => base.Error = value; }

        [DataMember(Order = 3)]
        public T Result { get; set; }
    }

    /// <summary>
    /// The answer of a runtime callback; the same wire shape as GenericResult&lt;T&gt;.
    /// </summary>
    [DataContract]
    public class Response<T> : GenericResult<T>
    {
        public Response()
        {
        }

        public Response(T result) : base(result)
        {
        }

        public Response(bool succeeded, string error) : base(succeeded, error)
        {
        }

        [DataMember(Order = 1)]
        public new bool Succeeded { get => base.Succeeded; set => base.Succeeded = value; }

        [DataMember(Order = 2)]
        public new string Error { get => base.Error; set => base.Error = value; }

        [DataMember(Order = 3)]
        public new T Result { get => base.Result; set => base.Result = value; }
    }
}
