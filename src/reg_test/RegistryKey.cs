using Microsoft.Win32;

namespace reg_test
{
	/// <summary>
	/// A registry key that hands every call on to the framework's own registry. Roots are opened
	/// from their predefined handle, which RegistryHive shares; key names are passed on as given.
	/// </summary>
	public sealed class RegistryKey
	{
		private Microsoft.Win32.RegistryKey key;

		public RegistryKey(uint handle, string name, bool writable, bool isRoot)
		{
			key = Microsoft.Win32.RegistryKey.OpenBaseKey((RegistryHive) unchecked((int) handle), RegistryView.Default);
		}

		private RegistryKey(Microsoft.Win32.RegistryKey key)
		{
			this.key = key;
		}

		public RegistryKey OpenSubKey(string name)
		{
			return OpenSubKey(name, false);
		}

		public RegistryKey OpenSubKey(string name, bool writable)
		{
			Microsoft.Win32.RegistryKey subKey = key.OpenSubKey(name, writable);
			return subKey == null ? null : new RegistryKey(subKey);
		}

		public RegistryKey CreateSubKey(string name)
		{
			return new RegistryKey(key.CreateSubKey(name));
		}

		public object GetValue(string name, object defaultValue)
		{
			return key.GetValue(name, defaultValue);
		}

		public void SetValue(string name, object value)
		{
			key.SetValue(name, value);
		}
	}
}
