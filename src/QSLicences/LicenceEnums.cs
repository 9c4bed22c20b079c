/*
 * Licence check outcomes and product kinds. NUM_KEYS follows the last product, so it equals the
 * product count.
 */
namespace QSLicences
{
	enum LICENCE_RETURN_VALUES
	{
		LICENCE_CORRUPT = 0,
		LICENCE_EXPIRED = 1,
		LICENCE_REQUIRED = 2,
		LICENCE_INVALID_MACHINE = 3,
		LICENCE_SUCCESS = 4,
		LICENCE_MESSAGE = 5
	}

	enum ProductTypes
	{
		IAF = 0,
		Audio = 1,
		AudioStreaming = 2,
		HandControl = 3,
		NUM_KEYS = 4
	}
}
