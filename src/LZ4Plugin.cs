/*
 * Exposes native file and buffer functions from a plugin library to managed code. Each managed
 * overload pins its arrays with a GCHandle so the garbage collector cannot move them, passes the
 * pinned address and a length to the matching extern declaration, frees the handles, and returns
 * the native result unchanged.
 */
using System.Runtime.InteropServices;

public class LZ4Plugin
{
	private const string pluginName = "LZ4Plugin";

	/// <summary>
	/// The extern entry points take raw addresses, so the lengths given to the wrappers reach
	/// native code without any check against the array sizes.
	/// </summary>
	[DllImport (pluginName, EntryPoint = "WriteFile")]
	public static extern int WriteFile (string fileName, System.IntPtr data, int length);

	[DllImport (pluginName, EntryPoint = "LoadFile")]
	public static extern int LoadFile (string fileName, System.IntPtr dataBuffer, int length);

	[DllImport (pluginName, EntryPoint = "CompressBuffer")]
	public static extern int CompressBuffer (System.IntPtr input, int input_length, System.IntPtr output, int output_length);

	[DllImport (pluginName, EntryPoint = "DecompressBuffer")]
	public static extern int DecompressBuffer (System.IntPtr input, int input_length, System.IntPtr output, int output_length);

	public static int WriteFile (string fileName, long[] data, int length) {
		// Pinning keeps the array's address fixed while native code reads it.
		GCHandle dataHandle = GCHandle.Alloc (data, GCHandleType.Pinned);
		int retVal = WriteFile (fileName, dataHandle.AddrOfPinnedObject (), length);
		dataHandle.Free ();
		return retVal;
	}

	public static int LoadFile (string fileName, long[] dataBuffer, int length) {
		GCHandle dataHandle = GCHandle.Alloc (dataBuffer, GCHandleType.Pinned);
		int retVal = LoadFile (fileName, dataHandle.AddrOfPinnedObject (), length);
		dataHandle.Free ();
		return retVal;
	}

	public static int CompressBuffer (byte[] input, int inputLength, byte[] output, int outputLength) {
		GCHandle inputHandle = GCHandle.Alloc (input, GCHandleType.Pinned);
		// Both arrays stay pinned during the call, because native code reads from input and writes
		// into output.
		GCHandle outputHandle = GCHandle.Alloc (output, GCHandleType.Pinned);
		int retVal = CompressBuffer (inputHandle.AddrOfPinnedObject (), inputLength, outputHandle.AddrOfPinnedObject (), outputLength);
		inputHandle.Free ();
		outputHandle.Free ();
		return retVal;
	}

	public static int DecompressBuffer (byte[] input, int inputLength, byte[] output, int outputLength) {
		GCHandle inputHandle = GCHandle.Alloc (input, GCHandleType.Pinned);
		GCHandle outputHandle = GCHandle.Alloc (output, GCHandleType.Pinned);
		int retVal = DecompressBuffer (inputHandle.AddrOfPinnedObject (), inputLength, outputHandle.AddrOfPinnedObject (), outputLength);
		inputHandle.Free ();
		outputHandle.Free ();
		return retVal;
	}
}
