/*
 * Serializes a JObject in this order: a version int, a type int, grid X and Y, the ToggleOn flag,
 * and for moving objects the timeslot and movement-grid bytes. Write always produces the version-4
 * layout. Read accepts versions 1 to 4 and assigns the blueprint after the position is set, so the
 * collider is built where the object was saved.
 */
using System;
using System.IO;

public static class JObjectIO
{
    /// <summary>
    /// Write stamps this number; Read's case 4 matches the layout Write produces.
    /// </summary>
    public static int version = 4;

	public static void Write(this JObject jObject, BinaryWriter writer)
	{
        writer.Write(version);
        writer.Write ((int) jObject.Blueprint.Type);
		writer.Write (jObject.GridPosition.X);
		writer.Write (jObject.GridPosition.Y);
		writer.Write (jObject.State.ToggleOn);

		// The reader relies on the type written above to know whether these two bytes follow.
		if (jObject.Blueprint.Type == JObjectType.MovingObject) {
			writer.Write (jObject.MovingObjectState.Timeslot);
			writer.Write (jObject.MovingObjectState.MovementGridPosition);
		}
	}

	public static bool Read (this JObject jObject, BinaryReader reader)
	{
        int version = reader.ReadInt32();
		JObjectType type = (JObjectType) reader.ReadInt32();

        // A version outside 1 to 4 matches no case: no further bytes are read, the position is
        // left unchanged, and Read still returns true.
        switch (version)
        {
            case 1:
                {
                    // Versions 1 and 2 stored positions as floats, which are truncated; for
                    // example, 2.7 becomes 2.
                    float gridPositionX = reader.ReadSingle();
                    float gridPositionY = reader.ReadSingle();

                    Vector2i gridPosition = new Vector2i((int)gridPositionX, (int)gridPositionY);

                    jObject.SetGridPosition(gridPosition);
                    // Version 1 has no toggle byte, so the flag resets to false.
                    jObject.State.ToggleOn = false;

                    break;
                }
            case 2:
                {
                    float gridPositionX = reader.ReadSingle();
                    float gridPositionY = reader.ReadSingle();

                    Vector2i gridPosition = new Vector2i((int)gridPositionX, (int)gridPositionY);

                    jObject.SetGridPosition(gridPosition);
                    jObject.State.ToggleOn = reader.ReadBoolean();

                    break;
                }
            case 3:
                {
                    int gridPositionX = reader.ReadInt32();
                    int gridPositionY = reader.ReadInt32();

                    Vector2i gridPosition = new Vector2i(gridPositionX, gridPositionY);

                    jObject.SetGridPosition(gridPosition);
                    jObject.State.ToggleOn = reader.ReadBoolean();

                    break;
                }
            case 4:
                {
                    int gridPositionX = reader.ReadInt32();
                    int gridPositionY = reader.ReadInt32();

                    Vector2i gridPosition = new Vector2i(gridPositionX, gridPositionY);

                    jObject.SetGridPosition(gridPosition);
                    jObject.State.ToggleOn = reader.ReadBoolean();

                    // Only version 4 stores these bytes; moving objects read from older versions
                    // keep whatever MovingObjectState already holds.
                    if (type == JObjectType.MovingObject)
                    {
                        jObject.MovingObjectState.Timeslot = reader.ReadByte();
                        jObject.MovingObjectState.MovementGridPosition = reader.ReadByte();
                    }
                    break;
                }
        }

		// Assigned last so that the collider is built at the position just read; LoadedFromDisk
		// makes LoadView call the load hook instead of the create hook.
		jObject.Blueprint = Jellies.JObjects.BlueprintForType(type);
		jObject.LoadedFromDisk = true;
		return true;
	}
}
