/*
 * Reports too little device storage under StorageSizeOver, keeping both sizes as fields and in the
 * message.
 */
namespace Exceptions
{
	public class StorageSizeOverException : AppException
	{
		public readonly long NeedSize;
		public readonly long AvailableSize;

		public StorageSizeOverException(long needSize, long availableSize)
		: base(Types.ResponseCode.StorageSizeOver, "needSize: " + needSize + ", availableSize: " + availableSize)
		{
			NeedSize = needSize;
			AvailableSize = availableSize;
		}
	}
}
