/// <summary>The game scene's named effects and loops.</summary>
public class JelliesAudioHubGame : SingleMasterBehaviour<JelliesAudioHubGame>
{
	/// <summary>
	/// Dragging the toolbar scroll ball plays MoveScrollBall and BrakeScrollBall, as the feature
	/// tests check.
	/// </summary>
	public SAEffect DoorOpens;
	public SAEffect JellyWakeUp;
	public SAEffect SelectItemInInventory;
	public SAEffect PickUpJellyFromInventory;
	public SAEffect PickUpItemFromInventory;
	public SAEffect PlaceObject;
	public SALoop MoveScrollBall;
	public SALoop BrakeScrollBall;
}
