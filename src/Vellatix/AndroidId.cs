namespace Vellatix
{
	/// <summary>
	/// The device id, kept in a file under the persistent data path so it outlives the settings.
	/// </summary>
	public static class AndroidId
	{
		private const string _fileName = "androidId";

		public static string Get()
		{
			return VellatixCommonWrapper.GetStringFromPersistentDataPath(_fileName);
		}

		public static void Set(string id)
		{
			VellatixCommonWrapper.SetStringToPersistentDataPath(_fileName, id);
		}
	}
}
