using Microsoft.Win32;

namespace SyneRio.Library.Registry
{
	/// <summary>
	/// Reads and writes values under a local machine registry branch.
	/// </summary>
	class LocalRegKey
	{
		string reg_branch;

		/// <summary>
		/// Path to the registry branch that is to be read/ written to
		/// </summary>
		/// <param name="branch"></param>
		public LocalRegKey( string branch )
		{
			reg_branch = branch;
		}

		/// <summary>
		/// Reads a value from the local machine registry
		/// </summary>
		/// <param name="reg_key_name">Value to read</param>
		/// <param name="default_value">Value to supply if there was a problem</param>
		/// <returns></returns>
		public object GetRegKey( string reg_key_name, object default_value )
		{
			object ret_value = default_value;
			// Opened for reading only, so no write access to local machine is needed; a missing
			// branch gives the default.
			RegistryKey RootKey =  Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_branch);
			try
			{
				ret_value = RootKey.GetValue( reg_key_name );
				// A missing value gives the default; a value of another type is returned as
				// stored.
				if ( ret_value == null )
					ret_value = default_value;
			}
			catch
			{
				ret_value = default_value;
			}
			if ( RootKey != null )
				RootKey.Close();
			return ret_value;
		}

		/// <summary>
		/// Returns the boolean value linked to the registry branch
		/// </summary>
		/// <param name="reg_key_name">Value to read</param>
		/// <param name="default_value">Value to supply if there was a problem</param>
		/// <returns></returns>
		public bool GetBoolRegKey( string reg_key_name, bool default_value )
		{
			bool ret_value = default_value;
			int def_val = 0;
			if ( default_value )
				def_val = 1;
			try
			{
				// Unboxes to int, so a value stored as anything but a DWORD throws and the default
				// is used.
				ret_value = ((int)GetRegKey( reg_key_name, def_val ) != 0);
			}
			catch{}
			return ret_value;
		}

		/// <summary>
		/// Sets a value in the local machine registry
		/// </summary>
		/// <param name="reg_key_name">Name of the key to set</param>
		/// <param name="reg_value">value to set as the object</param>
		public void SetRegKey( string reg_key_name, object reg_value )
		{
			RegistryKey RootKey =  Microsoft.Win32.Registry.LocalMachine.CreateSubKey(reg_branch);
			RootKey.SetValue( reg_key_name, reg_value );
			RootKey.Close();
		}

		/// <summary>
		/// Sets a boolean value in the local machine registry
		/// </summary>
		/// <param name="reg_key_name"></param>
		/// <param name="reg_value"></param>
		public void SetBoolRegKey( string reg_key_name, bool reg_value )
		{
			RegistryKey RootKey =  Microsoft.Win32.Registry.LocalMachine.CreateSubKey(reg_branch);
			if ( reg_value )
				RootKey.SetValue( reg_key_name, 1 );
			else
				RootKey.SetValue( reg_key_name, 0 );
			RootKey.Close();
		}
	}
}
