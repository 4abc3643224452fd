/*
 * Defines a serializable exception with only a message and optional inner exception; unlike
 * FeedHostException, it carries no return code.
 */
using System;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
  [Serializable]
  public class NoFeedAccessException : Exception
  {
    public NoFeedAccessException()
    {
    }

    public NoFeedAccessException(string message) : base(message)
    {
    }

    public NoFeedAccessException(string message, Exception innerException) : base(message, innerException)
    { 
    }

    /// <summary>
    /// Deserialization constructor for the Serializable attribute; it restores only the base
    /// Exception state, since this type adds no fields.
    /// </summary>
    protected NoFeedAccessException(System.Runtime.Serialization.SerializationInfo serializationInfo,
      System.Runtime.Serialization.StreamingContext streamingContext)
      : base(serializationInfo, streamingContext)
    {
    }
  }
}
