/*
 * Exception types: a business error carrying a numeric code and an optional title, and an internal
 * unauthorized exception.
 */
using System;
using Core.FE.XAM.Resources;

namespace Core.FE.XAM.Exceptions
{
    public class BusinessException : Exception
    {
        public BusinessException(int errorCode) : this(errorCode, null)
        {
        }

        /// <summary>
        /// Without a message, the text is the localized businessError format with the code filled
        /// in.
        /// </summary>
        public BusinessException(int errorCode, string message) : base(message ?? string.Format(AppResource.businessError, errorCode))
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }

        public string ErrorTitle { get; set; }
    }

    internal sealed class UnauthorizedException : Exception
    {
        public UnauthorizedException(string message) : base(message)
        {
        }
    }
}
