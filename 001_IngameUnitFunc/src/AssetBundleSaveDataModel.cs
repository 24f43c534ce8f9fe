/*
 * Save-data record mapping string keys to stored uint CRC-32 values.
 */
using System.Collections.Generic;

public class AssetBundleSaveDataModel
{
    public Dictionary<string, uint> crc32Values;
}
