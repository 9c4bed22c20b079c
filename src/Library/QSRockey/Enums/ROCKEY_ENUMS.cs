/*
 * Command codes and error codes for calls into the Rockey 4 dongle library. Commands are ushort
 * values counting up from RY_FIND, and errors are uint values where zero means success and each
 * failure shares the 0x8030 high word.
 */
namespace SyneRio.Library.QSRockey.Enums
{
	/// <summary>
	/// Rockey 4 command codes.
	/// </summary>
	public enum Ry4Cmd : ushort 
	{// Function ID in Rockey4 8-bit Dll
		RY_FIND=1,
	        /// <summary>
	        /// Each command after RY_FIND is one more than the one before, so RY_DECREASE is 17.
	        /// </summary>
	        RY_FIND_NEXT,
	        RY_OPEN,
	        RY_CLOSE,
	        RY_READ,
	        RY_WRITE,
	        RY_RANDOM,
	        RY_SEED,
	        RY_WRITE_USERID,
	        RY_READ_USERID,
	        RY_SET_MOUDLE,
	        RY_CHECK_MOUDLE,
	        RY_WRITE_ARITHMETIC,
	        RY_CALCULATE1,
	        RY_CALCULATE2,
	        RY_CALCULATE3,
	        RY_DECREASE
	};

	/// <summary>
	/// A uint base lets codes above 0x7FFFFFFF, such as 0x80300001, be stored without a sign.
	/// </summary>
	public enum Ry4ErrCode :uint
	{// Error Code returned by Rockey4 8-bit Dll
		ERR_SUCCESS	=	0x00000000,
	        ERR_NO_PARALLEL_PORT	=	0x80300001,
	        ERR_NO_DRIVER		=	0x80300002,
	        ERR_NO_ROCKEY		=	0x80300003,
	        ERR_INVALID_PASSWORD	=	0x80300004,
	        ERR_INVALID_PASSWORD_OR_ID	=	0x80300005,
	        ERR_SETID	=	0x80300006,
	        ERR_INVALID_ADDR_OR_SIZE	=	0x80300007,
	        ERR_UNKNOWN_COMMAND	=	0x80300008,
	        ERR_NOTBELEVEL3		= 	0x80300009,
	        ERR_READ		=	0x8030000A,
	        ERR_WRITE		=	0x8030000B,
	        ERR_RANDOM		=	0x8030000C,
	        ERR_SEED		=	0x8030000D,
	        ERR_CALCULATE		=	0x8030000E,
	        ERR_NO_OPEN		=	0x8030000F,
	        ERR_OPEN_OVERFLOW	=	0x80300010,
	        ERR_NOMORE		=	0x80300011,
	        ERR_NEED_FIND		=	0x80300012,
	        ERR_DECREASE		=	0x80300013,
	        ERR_AR_BADCOMMAND 	=	0x80300014,
	        ERR_AR_UNKNOWN_OPCODE	=	0x80300015,
	        ERR_AR_WRONGBEGIN	=	0x80300016,
	        ERR_AR_WRONG_END	=	0x80300017,
	        ERR_AR_VALUEOVERFLOW	=	0x80300018,
	        /// <summary>
	        /// ERR_UNKNOWN ends its low word with 0xFFFF, and the last two codes start again at
	        /// 0x100.
	        /// </summary>
	        ERR_UNKNOWN		= 	0x8030FFFF,
	        ERR_RECEIVE_NULL	=	0x80300100,
	        ERR_PRNPORT_BUSY	=	0x80300101
	}
}
