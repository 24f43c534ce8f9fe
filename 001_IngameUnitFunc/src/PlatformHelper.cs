/*
 * Reports device identifiers, platform names, asset paths and free or total storage. The storage
 * queries pick a source by build flag: Android's StatFs through Java, an iOS plugin, or otherwise
 * int.MaxValue.
 */
using UnityEngine;
using System.Text;

public static class PlatformHelper
{
  /// <summary>
  /// The UUID comes from saved data, while GetDuid reads the device identifier Unity exposes.
  /// </summary>
  public static string GetUuid()
  {
    string uuid = SaveManager.Instance.GetUuid();
    return uuid;
  }

  public static string GetDuid()
  {
    return SystemInfo.deviceUniqueIdentifier;
  }

  public static Types.PlatformType GetPlatform()
  {
    Types.PlatformType platform = Types.PlatformType.Android;

    return platform;
  }

  public static string PlatformShortName
  {
    get {
      return "and";
    }
  }

  public static string PlatformRuntimeShortName
  {
    get {
      return "and";
    }
  }

  public static string StreamingAssetsPath
  {
    get {
      StringBuilder sb = new StringBuilder();
      sb.Append(Application.streamingAssetsPath);
      return sb.ToString();
    }
  }

  public static string AssetsCachePath
  {
    get {
      // This is also the path whose free and total space the storage methods measure.
      return Application.persistentDataPath;
    }
  }

  public static long GetAssetsCacheStorageBytes()
  {
    if (BuildFlags.UNITY_ANDROID) {
      return Android.GetAvailableStorageBytes(AssetsCachePath);
    } else if (BuildFlags.UNITY_IPHONE) {
      return WzPlugin.StorageAvailableBytes;
    } else {
      return int.MaxValue;
    }
  }

  public static long GetTotalStorageBytes()
  {
    if (BuildFlags.UNITY_ANDROID) {
      return Android.GetTotalStorageBytes(AssetsCachePath);
    } else if (BuildFlags.UNITY_IPHONE) {
      return WzPlugin.StorageTotalBytes;
    } else {
      return int.MaxValue;
    }
  }

  public static class Android
  {
    public static long GetAvailableStorageBytes(string storagePath)
    {
      if (! BuildFlags.UNITY_EDITOR) {
        AndroidJavaObject environment = new AndroidJavaObject("android.os.StatFs",
            storagePath);
        // The counts are widened to long before multiplying so the byte total cannot overflow int;
        // for example 1,000,000 blocks of 4096 bytes gives 4,096,000,000, past int's limit of
        // about 2.1 billion.
        long availableBlocksCount = environment.Call<int>("getAvailableBlocks");
        long storageBlockSize = environment.Call<int>("getBlockSize");
        long availableStorageBytes = availableBlocksCount * storageBlockSize;
        return availableStorageBytes;
      } else {
        // In the editor the Java StatFs call is skipped and int.MaxValue is returned.
        return int.MaxValue;
      }
    }

    public static long GetTotalStorageBytes(string storagePath)
    {
      if (! BuildFlags.UNITY_EDITOR) {
        AndroidJavaObject environment = new AndroidJavaObject("android.os.StatFs",
            storagePath);
        // getBlockCount gives all blocks on the filesystem rather than only the free ones, so the
        // product is the total capacity.
        long availableBlocksCount = environment.Call<int>("getBlockCount");
        long storageBlockSize = environment.Call<int>("getBlockSize");
        long availableStorageBytes = availableBlocksCount * storageBlockSize;
        return availableStorageBytes;
      } else {
        return int.MaxValue;
      }
    }
  }
}
