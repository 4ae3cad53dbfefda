// Stand-in for Unity's Android Java bridge: there is no Java here, so objects answer nothing and calls return default values.
using System;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
	}

	public class AndroidJavaObject : IDisposable
	{
		public void Call(string methodName, params object[] args)
		{
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return default(T);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return default(T);
		}

		public T GetStatic<T>(string fieldName)
		{
			return default(T);
		}
	}
}
