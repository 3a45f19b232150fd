/*
 * Result codes for firmware callbacks; 0 is success and the failure codes start at 65536.
 */
namespace Peldatia.FirmWare
{
	public enum LocalCode
	{
		SUCCESS = 0,
		FAILED = 65536,
		/// <summary>
		/// Later members count up by one: CANT_MOVE is 65540, INVALID_ARG 65544, NEED_RESTART
		/// 65549, NO_PATCHER_VALID 65550.
		/// </summary>
		CANCELED,
		TIMEOUT,
		PATH_NOT_FOUND,
		CANT_MOVE,
		OBJECT_CAST_ERR,
		LACK_OF_COMPONENT,
		INVALID_RES_ID,
		INVALID_ARG,
		INVALID_RES_NAME,
		MISS_NODE,
		INVALID_JSON,
		PKG_OUT_OF_DATE,
		NEED_RESTART,
		NO_PATCHER_VALID,
		ASSET_FAULT,
		FILE_FAILED,
		ASSET_READ_FATAL,
		NET_FAILED,
		BUNDLE_OTHER,
		ASSET_DOWN_SUCCESS,
		EXCEPTION_IN_THREAD,
		INSTEAD,
		RESIZE_SKIN_NOT_ALLOW,
		INVALID_TRANSITION,
		SKIP,
		BREAK,
		FIRMWARE_CODE_END = 258
	}
}
