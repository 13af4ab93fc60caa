namespace Torrira.WebService.DataManager.Client
{
  /// <summary>
  /// State of the session with the questionnaire server.
  /// </summary>
  public enum ConnectionState
  {
    Disconnected,
    Connecting,
    Connected,
    LoginFailed
  }
}
