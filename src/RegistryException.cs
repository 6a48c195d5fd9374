using System;

namespace GDIExplorerUI
{
    /// <summary>
    /// Represents errors that occur during exploring GDI Explorer's registry.
    /// </summary>
    public class RegistryException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the RegistryException class.
        /// </summary>
        public RegistryException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RegistryException class with a specified
        /// error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public RegistryException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the RegistryException class with a specified
        /// error message and a reference to the inner exception that is the cause of
        /// this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException
        /// parameter is not a null reference, the current exception is raised in a catch block
        /// that handles the inner exception.</param>
        public RegistryException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
