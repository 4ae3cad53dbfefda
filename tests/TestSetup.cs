using System.IO;
using System.Runtime.CompilerServices;

static class TestSetup
{
	[ModuleInitializer]
	internal static void FreshDevice()
	{
		var dir = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));
		UnityEngine.Application.persistentDataPath = dir;
	}
}
