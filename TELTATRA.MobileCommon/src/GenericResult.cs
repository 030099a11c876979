/*
 * Extends the non-generic result with a typed payload serialized as a data contract, and its
 * constructors pass the success flag plus an exception or error text to the base class.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace TELTATRA.MobileCommon
{
    [DataContract(Namespace = "TELTATRA.BusinessCore.MessageData")]
    public class GenericResult<T> : GenericResult
    {
        /// <summary>
        /// A DataContract class serializes only members marked DataMember, so without this
        /// attribute Result would be dropped.
        /// </summary>
        [DataMember]
        public T Result { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public GenericResult()
        {
        }

        /// <summary>
        /// Result keeps its default value here, since only the base receives these arguments.
        /// </summary>
        public GenericResult(bool succeeded, Exception ex)
            : base(succeeded, ex)
        {            
        }

        public GenericResult(bool succeeded, string error) 
            : base(succeeded, error)
        {

        }
    }
}
