/*
 * Tests how jelly data is packed: connection bits and four type slots in one long. It also covers
 * the top-growth rule, connection updates when jellies are dropped and removed, and the destroy
 * particles raised on removal.
 */
using UnityEngine;
using Xunit;

public class JellyDataTests
{
	static readonly CompoundType Grass = new CompoundType(JellyType.Grass, JellyType.Empty, JellyType.Empty, JellyType.Empty);
	static readonly CompoundType Red = new CompoundType(JellyType.Red, JellyType.Empty, JellyType.Empty, JellyType.Empty);

	static void Drop(int x, int y, CompoundType type)
	{
		// Takes a controller from the pool with packed data, wraps it in a group with a callback
		// that does nothing, and drops the group.
		JellyController jelly = Jellies.ObjectPool.AcquireJellyController(Jelly.DataFromConnectionAndType(0, type), Vector2.zero);
		JellyGroupController group = new JellyGroupController(jelly, (g, p) => { }, true, 0f);
		Jellies.JellyManager.DropJellyGroupControllerAtPosition(group, new Vector2(x, y), JellyAnimationFlag.APPEAR_AS_NEW, true, true);
	}

	static int Connection(int x, int y)
	{
		// Reads only the connection part of the packed long stored in the cell.
		return Jelly.ConnectionFromInt64(Jellies.CurrentWorld.CurrentRealm.Section.Matrix[x, y]);
	}

	[Fact]
	public void PacksConnectionAndSlots()
	{
		CompoundType multi = new CompoundType(JellyType.Red, JellyType.Grass, JellyType.Empty, JellyType.HouseBase);
		long data = Jelly.DataFromConnectionAndType(200, multi);
		Assert.Equal(200, Jelly.ConnectionFromInt64(data));
		Assert.True(Jelly.CompoundTypeFromInt64(data) == multi);
		// Three of the four slots are non-empty, so FilledCount is 3 and the render type is MULTI.
		Assert.Equal(3, multi.FilledCount);
		Assert.Equal(JellyRenderType.MULTI, multi.GetRenderType());
		// A single green jelly renders GREEN even when it sits in the second slot.
		Assert.Equal(JellyRenderType.GREEN, new CompoundType(JellyType.Empty, JellyType.Green, JellyType.Empty, JellyType.Empty).GetRenderType());
		Assert.Equal(0L, Jelly.DataFromConnectionAndType(0, CompoundType.None));
	}

	[Fact]
	public void TopgrowthOnlyOnGrassWithFreeTop()
	{
		GameFixture.StartGame();
		Assert.NotNull(Jelly.GetValidTopGrowth(0, Grass));
		// With UpBit set there is no top growth, even on grass.
		Assert.Null(Jelly.GetValidTopGrowth(Jelly.UpBit, Grass));
		Assert.Null(Jelly.GetValidTopGrowth(0, Red));
	}

	[Fact]
	public void DropAndRemovalRecomputeConnections()
	{
		GameFixture.StartGame();
		Drop(40, 40, Red);
		Drop(41, 40, Red);
		Drop(41, 41, Grass);
		Assert.Equal(1 << 2, Connection(40, 40));
		// The two red neighbours each get one bit, and the grass above (41, 40) adds nothing to
		// it.
		Assert.Equal(1 << 6, Connection(41, 40));
		Jellies.JellyManager.RemoveJellyAtPosition(new Vector2(41, 40), JellyAnimationFlag.NONE);
		Assert.Null(Jellies.JellyManager.JellyAtPosition(new Vector2(41, 40)));
		// Removing (41, 40) clears the bit it gave (40, 40).
		Assert.Equal(0, Connection(40, 40));
		Assert.True(Jellies.JellyManager.JellyAtPosition(new Vector2(41, 41)).CompoundType == Grass);
	}

	[Fact]
	public void RemovalFiresDestroyJellyUnlessPickedUp()
	{
		GameFixture.StartGame();
		Drop(40, 40, Red);
		Drop(42, 40, Red);
		Jellies.JellyManager.RemoveJellyAtPosition(new Vector2(40, 40), JellyAnimationFlag.REMOVE_AS_PICKED_UP);
		// Removing a jelly as picked up raises no destroy particles; removing it with NONE does.
		Assert.Null(Jellies.Particles.DestroyJelly);
		Jellies.JellyManager.RemoveJellyAtPosition(new Vector2(42, 40), JellyAnimationFlag.NONE);
		Assert.NotNull(Jellies.Particles.DestroyJelly);
	}
}
