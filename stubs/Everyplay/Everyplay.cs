// Stand-in for the Everyplay SDK (replay recording): there is no recorder here; it keeps what it
// was told and reports recording as unsupported, so the game never records.
using System.Collections.Generic;

public static class Everyplay
{
	public delegate void ReadyForRecordingDelegate(bool enabled);

	public static event ReadyForRecordingDelegate ReadyForRecording;

	public static bool initialized { get; private set; }
	public static bool recording { get; private set; }
	public static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();

	public static void Initialize()
	{
		initialized = true;
		ReadyForRecording?.Invoke(false);
	}

	public static bool IsSupported() => false;
	public static bool IsRecordingSupported() => false;
	public static bool IsReadyForRecording() => false;
	public static void StartRecording() => recording = true;
	public static void StopRecording() => recording = false;
	public static void PlayLastRecording() { }
	public static void SetMetadata(string key, object value) => metadata[key] = value;
}
