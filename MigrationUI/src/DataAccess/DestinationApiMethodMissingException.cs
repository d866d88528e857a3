/*
 * Exception for a method that the destination API lacks. It has the standard constructors,
 * including the serialization one required by [Serializable], plus one that builds its message
 * with string.Format.
 */
using System;
using System.Runtime.Serialization;

namespace MigrationUI.DataAccess
{
    [Serializable]
    public class DestinationApiMethodMissingException : Exception
    {
        public DestinationApiMethodMissingException()
        {
        }

        public DestinationApiMethodMissingException(string message) 
			: base(message)
        {
        }

        public DestinationApiMethodMissingException(string message, Exception innerException) 
			: base(message, innerException)
        {
        }

        public DestinationApiMethodMissingException(SerializationInfo info, StreamingContext context) 
			: base(info, context)
        {
        }

        /// <summary>
        /// A lone string argument binds to the message constructor, not this one. With arguments
        /// present, literal braces in format must be doubled.
        /// </summary>
        public DestinationApiMethodMissingException(string format, params object[] args) 
			: this(string.Format(format, args))
        {
        }
    }
}
