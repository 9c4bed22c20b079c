using System;


namespace QSRockey4ND
{
	/// <summary>
	/// Command codes for Ry4 calls, stored as ushort. They run from 1 to 17 with no gaps, and 0 is
	/// not defined.
	/// </summary>
	enum Ry4Cmd : ushort
	{
		RY_FIND = 1,					// Find all the Ry4 hardware
		RY_FIND_NEXT = 2,			// Find next Ry4 hardware
		RY_OPEN = 3,					// Open Ry4 hardware
		RY_CLOSE = 4,					// Close Ry4 hardware
		RY_READ = 5,					// Read memory from Ry4 hardware
		RY_WRITE = 6,					// Write memory to Ry4 hardware
		RY_RANDOM = 7,				// Get Random number from Ry4 hardware
		RY_SEED = 8,					// Set the "seeds" of Ry4 random number generator
		RY_WRITE_USERID = 9,		// Write a 16-bit user defined maximum , and 32-bit personalized value to Ry4 hardware
		RY_READ_USERID = 10,		// Read the 16-bit user defined maximum , and 32-bit personalized value from Ry4 hardware
		RY_SET_MOUDLE = 11,		// Set the module value to Ry4 hardware
		RY_CHECK_MOUDLE = 12,		// Use the module to caculate the methmatics arithmetic and parse result
		RY_WRITE_ARITHMETIC = 13,	// Write Arithmetic addition to Ry4 hardware
		/// <summary>
		/// For example, x=3, y=4, z=5, w=7 gives (12 + 5) % 7 = 3.
		/// </summary>
		RY_CALCULATE1 = 14,		// Calculate "x = (x * y + z) % w"
		RY_CALCULATE2 = 15,		// Calculate "x = x * (y loop z)"
		RY_CALCULATE3 = 16,		// Calculate "x = (x loop y + z) * w"
		RY_DECREASE  = 17				// Decrease one time
	} 
}
