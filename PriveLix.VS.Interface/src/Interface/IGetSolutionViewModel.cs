/*
 * Defines the bindable view-model contract for a get-solution form: editable repository and
 * location inputs, get-only values and validation state, browse and get actions, plus the reasons
 * a get can fail. It extends INotifyPropertyChanged so views can bind to its properties.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace PriveLix.VS.Interface
{
  /// <summary>
  /// GetSolutionException carries one of these in its Reason field to name the failed input check.
  /// </summary>
  public enum GetSolutionExceptionReason
  {
    RepositoryUrlIsNotSpecified,

    WcRootIsNotSpecified,

    WcRootIsAFile,

    WcRootDoesNotExist,

    WcRootIsNotEmpty
  }


  ///-------------------------------------------------------------------------------------------------
  /// <summary>   Interface for get solution view model. </summary>
  ///-------------------------------------------------------------------------------------------------

  public interface IGetSolutionViewModel : INotifyPropertyChanged
  {
    #region Properties

    string[] RepositoryUrlList { get; }

    string RepositoryUrl { get; set; }

    string SolutionName { get; set; }

    string SolutionLocation { get; set; }


    /// <summary>
    /// Get-only to callers, unlike the editable inputs above.
    /// </summary>
    string WcRoot { get; }

    string GetStartedLink { get; }

    bool Validated { get; }

    GetSolutionResult Result { get; }

    #endregion Properties

    #region Actions

    void BrowseRepository();
    void BrowseLocation(IntPtr parentHandle);
    Task GetSolutionAsync();

    #endregion Actions


  }
}
