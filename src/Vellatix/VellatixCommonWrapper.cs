/*
 * Bridges to a Java plugin on Android, and reads or writes single strings in files under the
 * persistent data path. The static constructor fetches the plugin instance once, and only on
 * Android. Each plugin method first checks the platform and returns empty, false or nothing
 * elsewhere. The two file helpers run on any platform and share no state.
 */
namespace Vellatix
{
    using UnityEngine;

	public class VellatixCommonWrapper 
	{
		// --------------------------------------------------------------------
		// -- S T A T I C   P R I V A T E
		// -- P R O P E R T I E S
		// --------------------------------------------------------------------
		
		private static string CLASS_NAME = "com.fennerel.plugin.common.CommonPlugin";
		/// <summary>
		/// Stays null on platforms other than Android, so every call through it sits behind a
		/// platform check.
		/// </summary>
		private static AndroidJavaObject plugin;
		
		
		// --------------------------------------------------------------------
		// -- S T A T I C    I N I T
		// -- C O N S T R U C T O R
		// --------------------------------------------------------------------
		
		static VellatixCommonWrapper()
		{
			if(Application.platform == RuntimePlatform.Android)
			{
				using (AndroidJavaClass jc = new AndroidJavaClass(CLASS_NAME))
				{
					// Gets the plugin from the Java class's static instance method, and the
					// AndroidJavaClass handle is disposed right after.
					plugin = jc.CallStatic<AndroidJavaObject>("instance");
				}
			}
		}
		
		// --------------------------------------------------------------------
		// -- S T A T I C   P U B L I C
		// -- M E T H O D S
		// --------------------------------------------------------------------


		public static void RequestWritePermission()
		{
			if(Application.platform != RuntimePlatform.Android)
			{
				return;
			}
			plugin.Call("RequestWritePermission");
		}

        public static void ShowAlertPrompt(string title, string message, string promptHint, string promptText, string positiveButton, string negativeButton)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }
            plugin.Call("showAlertPrompt", title, message, promptHint, promptText, positiveButton, negativeButton);
        }

        public static string GetUserUDID()
        {
            if(Application.platform != RuntimePlatform.Android)
			{
                // Off Android this returns an empty string, which callers cannot tell apart from
                // an empty result from the plugin.
                return string.Empty;
            }

            return plugin.Call<string>("GetUserUDID");
        }

        public static bool SetUserUDID(string udid)
        {
            if(Application.platform != RuntimePlatform.Android)
			{
                return false;
            }

            return plugin.Call<bool>("SetUserUDID", udid);
        }

        public static string GetUserName()
        {
            if(Application.platform != RuntimePlatform.Android)
			{
                return string.Empty;
            }

            return plugin.Call<string>("GetUserName");
        }
		public static bool CheckForPermission(string permission)
		{
			if(Application.platform != RuntimePlatform.Android)
			{
				return false;
			}
			return plugin.Call<bool>("CheckForPermission", permission);
		}

        public static string GetStringFromPersistentDataPath(string fileName)
        {
            // Path.Combine returns fileName unchanged if it is rooted, so an absolute name skips
            // the persistent data folder.
            string filePath = System.IO.Path.Combine(Application.persistentDataPath, fileName);
            if (System.IO.File.Exists(filePath))
            {
                System.IO.StreamReader reader = new System.IO.StreamReader(filePath);
                if (reader != null)
                {
                   // Only the first line is read, so extra lines are dropped, and an empty file
                   // gives null.
                   string value = reader.ReadLine();
                   reader.Close();
                   return value;
                }
            }
            return string.Empty;
        }

        public static void SetStringToPersistentDataPath(string fileName, string str)
        {
            string filePath = System.IO.Path.Combine(Application.persistentDataPath, fileName);

            // File.Delete raises no error when the file is absent, so a first write still
            // succeeds.
            System.IO.File.Delete(filePath);
            System.IO.StreamWriter writer = System.IO.File.CreateText(filePath);
            if(writer == null)
            {
                  global::Debug.LogWarning("AndroidId opening file for writing failed: " + filePath);
                  return;
            }
            // WriteLine adds a line terminator, which ReadLine strips when the value is read back.
            writer.WriteLine(str);
            writer.Close();
        }

	}
}
