/*
 * Holds build metadata and trims its strings to fixed-length prefixes for display.
 */
using UnityEngine;

public class BuildInfoModel
{
	public string buildTag = string.Empty;
	public string gitCommitHash = string.Empty;
	public int gitCommitCount = 0;

	/// <summary>
	/// ビルドの日時
	/// </summary>
	public string GetBuildTime()
	{
		// The prefix length is the length of this pattern, 19 characters; a missing or shorter tag
		// yields an empty string.
		int length = "0000-00-00_00-00-00".Length;
		if (string.IsNullOrEmpty (buildTag) || buildTag.Length < length) {
			return string.Empty;
		}

		return buildTag.Substring (0, length);
	}

	/// <summary>
	/// commit hashを短くしたもの
	/// </summary>
	public string GetShortGitCommitHash()
	{
		const int length = 8;	// git 標準
		if (string.IsNullOrEmpty (gitCommitHash) || gitCommitHash.Length < length) {
			return string.Empty;
		}

		return gitCommitHash.Substring (0, length);
	}
}
