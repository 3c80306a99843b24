/*
 * Declares a business exception that only forwards a message, and optionally an inner exception,
 * to System.Exception, adding no members of its own.
 */
namespace Jalnovik.EDS.ExcelAddIn.Core.Exception
{
    /// <summary>
    /// 业务异常
    /// </summary>
    public class EpdBusinessException : System.Exception
    {
        public EpdBusinessException(string message)
            : base(message)
        {
        }

        public EpdBusinessException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
