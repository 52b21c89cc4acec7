/// <summary>
/// Reports analytics events. Each static method sends one named event through the tracking facade's
/// TrackEvent with true as the last argument. Where an event carries properties, the method builds
/// a string-to-object dictionary whose values are text, with booleans sent as "Yes" or "No".
/// </summary>
public static class Analytics
{
	public static void SendPhotoTakenEvent (float zoomLevel)
	{
		// The zoom level is sent as float.ToString() text, which follows the current culture, so
		// 1.5 can arrive as "1,5" on some devices.
		TelvelixGrowTool.Facade.TrackEvent ("Photo Taken", new System.Collections.Generic.Dictionary<string, object> {
			{ "Zoom Level", zoomLevel.ToString () }
		}, true);
	}

	public static void SendCreatedWorldEvent ()
	{
		TelvelixGrowTool.Facade.TrackEvent ("Created World", true);
	}

	public static void SendDeletedWorldEvent ()
	{
		TelvelixGrowTool.Facade.TrackEvent ("Deleted World", true);
	}


	public static void SendSelectedPhotoEvent (bool valid)
	{
		TelvelixGrowTool.Facade.TrackEvent ("Selected Photo", new System.Collections.Generic.Dictionary<string, object> {
			{ "Valid", valid ? "Yes" : "No"}
		}, true);
	}

	public static void SendDownloadedMyBlocksContentEvent (string type, bool successfully)
	{
		// Type is passed through unchanged, so a null type becomes a null property value.
		TelvelixGrowTool.Facade.TrackEvent ("Downloaded MyBlocks Content", new System.Collections.Generic.Dictionary<string, object> {
			{ "Successfully", successfully ? "Yes" : "No"},
			{ "Type", type}
		}, true);
	}

	public static void SendPressedCameraRollEvent ()
	{
		TelvelixGrowTool.Facade.TrackEvent ("Pressed Camera Roll", true);
	}
}
