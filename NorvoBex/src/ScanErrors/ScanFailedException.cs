/*
 * An exception that carries an integer error code with its message; the code stays 0 unless the
 * two-argument constructor sets it.
 */
namespace ScanErrors
{
  using System;
  internal class ScanFailedException : Exception
  {
    private int errorCode;
    public ScanFailedException()
    {
      errorCode = 0;
    }
    public ScanFailedException(string message) : base(message)
    {
    }
    internal ScanFailedException(int code, string message) : base(message)
    {
      errorCode = code;
    }
    public int GetErrorCode()
    {
      return errorCode;
    }
  }
}
