namespace Torrira.WebService.DataManager.Client
{
  /// <summary>
  /// Why the last sign-in failed; chooses the text added to the LoginFailed status.
  /// </summary>
  public enum LoginFailedReason
  {
    None,
    UnknownUserInContextOrBadPassword,
    InvalidUrl,
    ServerIsDownOrInaccessible
  }
}
