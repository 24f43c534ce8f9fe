/*
 * Holds the client version number as one shared read-only value.
 */
using System.Security.Cryptography;

public static class AppSetting {

  //  クライアントバージョンは基本サーバー側で行う。
  public static readonly VersionInt ClientVersion = new VersionInt(1003007);
}
