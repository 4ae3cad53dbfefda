// Stand-in for the Everyplay video-recording SDK: it keeps the recording state and records nothing.
using System;

public static class Everyplay
{
	static bool _recording;

	public static event Action WasClosed;

	public static bool IsRecordingSupported()
	{
		return true;
	}

	public static bool IsRecording()
	{
		return _recording;
	}

	public static void StartRecording()
	{
		_recording = true;
	}

	public static void StopRecording()
	{
		_recording = false;
	}

	public static void PauseRecording()
	{
	}

	public static void ResumeRecording()
	{
	}

	public static void SetMetadata(string key, object value)
	{
	}

	public static void ShowSharingModal()
	{
	}
}
