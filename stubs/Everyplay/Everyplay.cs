// Stand-in for the Everyplay SDK (replay recording): there is no recorder here; it reports
// recording as unsupported, so the game never records.
public static class Everyplay
{
	public delegate void ReadyForRecordingDelegate(bool enabled);

	public static event ReadyForRecordingDelegate ReadyForRecording;


	public static void Initialize() => ReadyForRecording?.Invoke(false);

	public static bool IsSupported() => false;
	public static bool IsRecordingSupported() => false;
	public static bool IsReadyForRecording() => false;
	public static void StartRecording() { }
	public static void StopRecording() { }
	public static void PlayLastRecording() { }
	public static void SetMetadata(string key, object value) { }
}
