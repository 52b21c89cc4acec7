/*
 * Tests the platform helpers. Analytics sends go to Facade.Events, LZ4Plugin packs and unpacks
 * buffers and files, and NativeImagePicker and NativeUtils report that no photo album is
 * available.
 */
using TelvelixGrowTool;
using UnityEngine;
using Xunit;

public class StubsTests
{
	[Fact]
	public void AnalyticsEventsReachTheStandIn()
	{
		// Facade.Events is static and shared, so it is cleared to make indices 0 to 3 match the
		// four sends in order.
		Facade.Events.Clear();
		Analytics.SendPhotoTakenEvent(1.5f);
		Analytics.SendSelectedPhotoEvent(false);
		Analytics.SendDownloadedMyBlocksContentEvent("pack", true);
		Analytics.SendCreatedWorldEvent();
		Assert.Equal("Photo Taken", Facade.Events[0].Name);
		// The zoom is stored as the float's own ToString, so the check matches however the current
		// culture formats 1.5.
		Assert.Equal(1.5f.ToString(), Facade.Events[0].Properties["Zoom Level"]);
		// Bool properties are recorded as "Yes" or "No".
		Assert.Equal("No", Facade.Events[1].Properties["Valid"]);
		Assert.Equal("Yes", Facade.Events[2].Properties["Successfully"]);
		Assert.Equal("pack", Facade.Events[2].Properties["Type"]);
		Assert.Equal("Created World", Facade.Events[3].Name);
		Assert.True(Facade.Events[3].Flag);
	}

	static byte[] Data()
	{
		// The bytes repeat 0 to 12, so 4000 of them compress well.
		byte[] data = new byte[4000];
		for (int i = 0; i < data.Length; i++)
			data[i] = (byte)(i % 13);
		return data;
	}

	[Fact]
	public void Lz4BufferRoundTrip()
	{
		byte[] data = Data(), packed = new byte[5000], back = new byte[4000];
		int size = LZ4Plugin.CompressBuffer(data, data.Length, packed, packed.Length);
		// Compressed size must be at least one byte and smaller than the 4000-byte input.
		Assert.InRange(size, 1, 3999);
		Assert.Equal(4000, LZ4Plugin.DecompressBuffer(packed, size, back, back.Length));
		Assert.Equal(data, back);
	}

	[Fact]
	public void Lz4FileRoundTrip()
	{
		string path = System.IO.Path.GetTempFileName();
		long[] data = new long[500], back = new long[500];
		for (int i = 0; i < data.Length; i++)
			data[i] = i * 7919L;
		// The length is in bytes: 500 longs at 8 bytes each are 4000.
		Assert.True(LZ4Plugin.WriteFile(path, data, 4000) > 0);
		Assert.Equal(4000, LZ4Plugin.LoadFile(path, back, 4000));
		Assert.Equal(data, back);
		System.IO.File.Delete(path);
	}

	[Fact]
	public void Lz4TooSmallOutputFails()
	{
		byte[] data = Data();
		// An 8-byte output can't hold the compressed data, so CompressBuffer returns 0.
		Assert.Equal(0, LZ4Plugin.CompressBuffer(data, data.Length, new byte[8], 8));
	}

	class Handler : NativeImagePicker.ImagePickingHandler
	{
		/// <summary>
		/// asked stays -1 until a buffer is requested, and cancelled counts cancel callbacks.
		/// </summary>
		public int asked = -1, cancelled;
		public void GetBufferForImage(ref byte[] buffer, int requiredBufferSize) { asked = requiredBufferSize; buffer = new byte[requiredBufferSize]; }
		public void OnImageLoaded(int width, int height) { }
		public void OnImageLoadCancelled() { cancelled++; }
	}

	[Fact]
	public void PhotoPickerHasNoAlbumHere()
	{
		PlayerLoop.Reset();
		Handler handler = new Handler();
		Assert.False(NativeImagePicker.SelectImage(handler));
		NativeImagePicker picker = Object.FindObjectsOfType<NativeImagePicker>()[0];
		Assert.Equal("PhotoPicker", picker.gameObject.name);
		// With a size of 32 the handler is asked for a 32-byte buffer, and the load still ends in
		// one cancel.
		picker.PickedPhoto("{\"width\":4,\"height\":2,\"size\":32}");
		Assert.Equal(32, handler.asked);
		Assert.Equal(1, handler.cancelled);
		handler.asked = -1;
		// A zero size asks for no buffer and cancels again, as does an empty payload below.
		picker.PickedPhoto("{\"width\":0,\"height\":0,\"size\":0}");
		Assert.Equal(-1, handler.asked);
		Assert.Equal(2, handler.cancelled);
		picker.PickedPhoto("");
		Assert.Equal(3, handler.cancelled);
		Assert.False(NativeUtils.SavePngToAlbum(new byte[1]));
	}
}
