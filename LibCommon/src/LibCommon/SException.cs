using System;

namespace LibCommon
{
    /// <summary>
    /// A minimal exception type used by the library.
    ///  <br/>\nosubgrouping
    /// </summary>
    internal class SException : System.Exception
    {
        /// <summary>
        /// Carries only a message and adds no data of its own.
        /// </summary>
        public SException(String message)
            : base(message)
        {
        }
        public SException()
            : base()
        {
        }
    }
}
