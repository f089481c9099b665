namespace reg_test
{
	/// <summary>
	/// Represents the Windows Registry. This is the Factory Class for all 
	/// registry access. This class cannot be inherited.
	/// </summary>
	public sealed class Registry
	{
		/// <summary>
		/// Each root is created once, when the class is first used, and shared by all callers.
		/// </summary>
		public static readonly RegistryKey LocalMachine = new RegistryKey (unchecked((uint) 0x80000002), @"\HKEY_LOCAL_MACHINE", true, true);
		public static readonly RegistryKey CurrentUser = new RegistryKey (unchecked((uint) 0x80000001), @"\HKEY_CURRENT_USER", true, true);
		public static readonly RegistryKey ClassesRoot = new RegistryKey (unchecked((uint) 0x80000000), @"\HKEY_CLASSES_ROOT", true, true);
		public static readonly RegistryKey Users = new RegistryKey (unchecked((uint) 0x80000003), @"\HKEY_USERS", true, true);

	}
}
