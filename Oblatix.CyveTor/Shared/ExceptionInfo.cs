using System;

namespace Oblatix.CyveTor.Shared
{
    /// <summary>
    /// What is told of an error where the exception itself is not passed on.
    /// </summary>
    public class ExceptionInfo
    {
        public string TypeName { get; set; }

        public string Message { get; set; }

        public static ExceptionInfo Create(Exception exception)
        {
            var baseException = exception.GetBaseException();
            return new ExceptionInfo { TypeName = baseException.GetType().FullName, Message = baseException.Message };
        }
    }
}
