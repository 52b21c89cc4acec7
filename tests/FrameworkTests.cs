/*
 * Checks the start and tick order of a MasterBehaviour and its SubComponent under PlayerLoop by
 * recording calls in a shared log, and also covers Rect hit tests and grid flooring. Instantiated
 * copies must start at once, and stop ticking once destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
	/// <summary>
	/// Static and shared by all tests; NewMaster clears it, and tests in this assembly run one at a
	/// time.
	/// </summary>
	static readonly List<string> log = new List<string>();

	public class TestRoot : RootBehaviour<TestRoot> { }

	public class Part : SubComponent
	{
		public override void Setup() { log.Add("sub Setup"); }
		public override void Tick() { log.Add("sub Tick"); }
	}

	public class Master : MasterBehaviour
	{
		public Part part;
		public int ticks;
		/// <summary>
		/// InitSubComponent fills part from the child Part, which must already be parented under
		/// the master.
		/// </summary>
		public override void Init() { log.Add("Init"); InitSubComponent(out part); }
		public override void Setup() { log.Add("Setup"); }
		public override void LateSetup() { log.Add("LateSetup"); }
		public override void Tick() { ticks++; log.Add("Tick"); }
	}

	static Master NewMaster()
	{
		PlayerLoop.Reset();
		log.Clear();
		// A TestRoot exists before the master is created.
		new GameObject("root").AddComponent<TestRoot>();
		Master master = new GameObject("master").AddComponent<Master>();
		new GameObject("part").AddComponent<Part>().transform.SetParent(master.transform);
		return master;
	}

	[Fact]
	public void StartsInOrderBeforeFirstTick()
	{
		Master master = NewMaster();
		PlayerLoop.RunFrame();
		// Init, Setup, the part's Setup and LateSetup all run before the first Tick, and the
		// master ticks before its part.
		Assert.Equal(new[] { "Init", "Setup", "sub Setup", "LateSetup", "Tick", "sub Tick" }, log);
		Assert.Same(master, master.part.master);
	}

	[Fact]
	public void InstantiatedCopyIsStartedTickedAndLeavesWhenDestroyed()
	{
		Master original = NewMaster();
		Master copy = Root.Instantiate(original, Vector3.zero, Quaternion.identity);
		// The copy runs its start sequence during Instantiate, before any frame; only one sequence
		// is logged because the original has not yet had a frame.
		Assert.Equal(new[] { "Init", "Setup", "sub Setup", "LateSetup" }, log);
		Assert.Same(copy, copy.part.master);
		PlayerLoop.RunFrame();
		Assert.Equal(1, copy.ticks);
		Object.Destroy(copy.gameObject);
		PlayerLoop.RunFrame();
		int ticks = copy.ticks;
		PlayerLoop.RunFrames(2);
		Assert.True(copy == null);
		// The ticks counted after the frame following Destroy stay the same over two more frames.
		Assert.Equal(ticks, copy.ticks);
		// The original ticked on all four frames.
		Assert.Equal(4, original.ticks);
	}

	[Fact]
	public void RectsTouchingAtAnEdgeDoNotHit()
	{
		Rect a = new Rect(0, 0, 1, 1);
		Assert.False(a.HitTest(new Rect(1, 0, 1, 1)));
		Assert.True(a.HitTest(new Rect(0.5f, 0.5f, 1, 1)));
		Assert.True(a.HitTest(new Vector2(0, 0)));
		// Rect hit tests include the minimum corner but exclude the maximum edge, so shared edges
		// never hit.
		Assert.False(a.HitTest(new Vector2(1, 0.5f)));
	}

	[Fact]
	public void GridCellOfNegativePositionIsFloored()
	{
		// Cells are floored, not truncated toward zero: -0.5 goes to -1 and -1.5 to -2.
		Assert.Equal(new Vector2(-1, -2), GridUtils.PositionToGridPosition(new Vector2(-0.5f, -1.5f)));
		Assert.Equal(new Vector2(1, 0), GridUtils.PositionToGridPosition(new Vector2(1.5f, 0)));
	}
}
