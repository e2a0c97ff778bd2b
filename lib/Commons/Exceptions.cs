/*
 * Declares the program's exceptions: BusinessException pairs a user-facing message with an
 * ExceptionType category, defaulting to BusinessRulesViolatedException when none is given.
 */
using System;

namespace IPoint.Commons.Exceptions
{
    /// <summary>
    /// Some members are aliases sharing one value, such as WARNING and Warning or Error and ERROR,
    /// so comparisons treat them alike.
    /// </summary>
    public enum ExceptionType { ERROR, Warning, WARNING = Warning, BusinessRulesViolatedException, Common, ErrorCargaDatos, Error = ERROR, ParameterError, INVALID_USER_HANDLED, Business, Functional, TYPE_BUSINESS = BusinessRulesViolatedException, Validation, Information, BusinessException = Business, Logic, IMPORTANT }

    /// <summary>A broken business rule, shown to the user as a message.</summary>
    public class BusinessException : Exception
    {
        public ExceptionType ExceptionType { get; }

        public BusinessException(string message, ExceptionType type = ExceptionType.BusinessRulesViolatedException, Exception inner = null)
            : base(message, inner)
        {
            ExceptionType = type;
        }
    }

    /// <summary>A state the code should never reach.</summary>
    public class ErrorDeProgramacionException : Exception
    {
        public ErrorDeProgramacionException(string message) : base(message) { }
    }
}
