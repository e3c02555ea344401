// The Subversion enums and the progress callback are ManagedSVN's; this client uses the same types.
global using ErrorCode = ManagedSVN.ErrorCode;
global using NotifyAction = ManagedSVN.NotifyAction;
global using NotifyState = ManagedSVN.NotifyState;
global using ProgressCallback = ManagedSVN.ProgressCallback;
global using SSLAuthFailures = ManagedSVN.SSLAuthFailures;
global using SvnNodeKind = ManagedSVN.SvnNodeKind;
global using WcStatusKind = ManagedSVN.WcStatusKind;
