using System;

namespace PriveLix.VS.Interface
{
  ///-------------------------------------------------------------------------------------------------
  /// <summary>   An exception that is thrown during an attempt to get
  ///             an existing solution. </summary>
  ///-------------------------------------------------------------------------------------------------

  public class GetSolutionException : Exception
  {
    public readonly GetSolutionExceptionReason Reason;

    public GetSolutionException(GetSolutionExceptionReason reason, string message) : base(message)
    {
      Reason = reason;
    }
  }
}
