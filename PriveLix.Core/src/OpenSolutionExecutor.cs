/*
 * Prepares a local working copy root, checks a repository out into it, and finds solution files
 * below it. DoCheckout creates a new Client for each call and forwards the Client's authentication
 * and item-notification callbacks to this object's events. The Canceler is kept in a field only
 * while Checkout runs, so CancelCheckout can stop that checkout. When no handler is attached, the
 * authentication callbacks return newly constructed credential objects.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ManagedSVN;

namespace PriveLix.Core
{
  public class OpenSolutionExecutor : IOpenSolutionExecutor, IDisposable
  {
    public OpenSolutionExecutor()
    {
      this.canceler = null;
    }


    public void Dispose()
    {
    }

    public void PrepareWcRoot(string wcRoot, ILogger loggerProxy)
    {
      if (!Directory.Exists(wcRoot))
      {
        Directory.CreateDirectory(wcRoot);
      }
    }

    /// <summary>
    /// The canceler field is reset in finally, so a CancelCheckout call made after the checkout
    /// ends does nothing.
    /// </summary>
    public void DoCheckout(string repositoryURL, string wcRoot, ILogger loggerProxy)
    {
      using (Client client = new Client())
      {
        SubscribeOnClientEvents(client);
        using (Canceler canceler = new Canceler())
        {
          try
          {
            this.canceler = canceler;
            client.Checkout(repositoryURL, wcRoot, false, canceler);
          }
          finally
          {
            this.canceler = null;
          }
        }
        UnsubscribeFromClientEvents(client);
      }
    }

    /// <summary>
    /// Does nothing unless a checkout is running, because the field is null at every other time.
    /// </summary>
    public void CancelCheckout()
    {
      if (canceler != null)
      {
        canceler.Cancel();
      }
    }

    /// <summary>
    /// Collects every .sln file at any depth below wcRoot, with each directory's own files listed
    /// before those of its subdirectories.
    /// </summary>
    public string[] FindSolutions(string wcRoot)
    {
      List<string> result = new List<string>();
      FindSolutions(wcRoot, result);
      return result.ToArray();
    }

    private void SubscribeOnClientEvents(Client client)
    {
      client.AuthSSLServerTrust += new AuthSSLServerTrustCallback(this.OnAuthSslServerTrust);
      client.SimpleAuth += new SimpleAuthCallback(this.OnSimpleAuth);
      client.ItemOperation += new ItemOperationCallback(this.OnItemOperation);
    }

    private void UnsubscribeFromClientEvents(Client client)
    {
      client.AuthSSLServerTrust -= new AuthSSLServerTrustCallback(this.OnAuthSslServerTrust);
      client.SimpleAuth -= new SimpleAuthCallback(this.OnSimpleAuth);
      client.ItemOperation -= new ItemOperationCallback(this.OnItemOperation);
    }

    /// <summary>
    /// A handler attached to AuthSSLServerTrust decides the answer; without one, default
    /// credentials are returned.
    /// </summary>
    private SSLServerTrustCredentials OnAuthSslServerTrust(string realm, SSLServerCertInfo certInfo, SSLServerTrustCredentials initialCreds)
    {
      if (AuthSSLServerTrust == null)
      {
        return new SSLServerTrustCredentials();
      }
      return AuthSSLServerTrust(realm, certInfo, initialCreds);
    }

    private SimpleCredentials OnSimpleAuth(string realm, SimpleCredentials initialCreds)
    {
      if (SimpleAuth == null)
      {
        return new SimpleCredentials();
      }
      return SimpleAuth(realm, initialCreds);
    }

    private void OnItemOperation(WcNotify wcNotify)
    {
      if (ItemOperation != null)
      {
        ItemOperation(wcNotify);
      }
    }

    private void FindSolutions(string path, List<string> solutions)
    {
      DirectoryInfo directory = new DirectoryInfo(path);
      FileInfo[] files = directory.GetFiles("*.sln");
      foreach (FileInfo file in files)
      {
        solutions.Add(file.FullName);
      }

      DirectoryInfo[] directories = directory.GetDirectories();
      foreach (DirectoryInfo subdirectory in directories)
      {
        FindSolutions(subdirectory.FullName, solutions);
      }
    }

    public event AuthSSLServerTrustCallback AuthSSLServerTrust;
    public event SimpleAuthCallback SimpleAuth;
    public event ItemOperationCallback ItemOperation;

    private Canceler canceler;
  }
}
