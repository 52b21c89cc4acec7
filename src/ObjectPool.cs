/*
 * Keeps one ReusePool per pooled type. Four pools are public, while controllers and node render
 * batches go through Acquire and Release methods. Those methods write each item's state on every
 * acquire, since an acquired item may be a recycled one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's pools of reused objects.
/// </summary>
public class ObjectPool
{
	public ReusePool<DoorPopup> doorPopupPool = new ReusePool<DoorPopup>(() => new DoorPopup());
	public ReusePool<JellyCombineInstance<JellyMeshHolder>> MeshHolderInstancePool = new ReusePool<JellyCombineInstance<JellyMeshHolder>>(() => new JellyCombineInstance<JellyMeshHolder>());
	public ReusePool<JellyCombineInstance<Mesh>> MeshInstancePool = new ReusePool<JellyCombineInstance<Mesh>>(() => new JellyCombineInstance<Mesh>());
	public ReusePool<JellyBlendMesh> BlendMeshPool = new ReusePool<JellyBlendMesh>(() => new JellyBlendMesh());

	readonly ReusePool<JellyController> jellyControllers = new ReusePool<JellyController>(() => new JellyController());
	readonly ReusePool<JellyMatrixMesh.NodeRenderBatch> nodeRenderBatches = new ReusePool<JellyMatrixMesh.NodeRenderBatch>(() => new JellyMatrixMesh.NodeRenderBatch());

	/// <summary>
	/// A pooled controller for the jelly data at position.
	/// </summary>
	public JellyController AcquireJellyController(long data, Vector2 position)
	{
		// A recycled controller may come back here, so Init sets its data and position on every
		// acquire.
		JellyController controller = jellyControllers.AcquireReusable();
		controller.Init(data, position);
		return controller;
	}

	public void ReleaseJellyController(JellyController controller)
	{
		jellyControllers.ReleaseReusable(controller);
	}

	public JellyMatrixMesh.NodeRenderBatch AcquireNodeRenderBatch(JellyRenderType type, JellyRenderFlags flags)
	{
		JellyMatrixMesh.NodeRenderBatch batch = nodeRenderBatches.AcquireReusable();
		// A recycled batch may still carry an earlier type and flags, so both are set on each
		// acquire.
		batch.RenderType = type;
		batch.RenderFlags = flags;
		return batch;
	}

	public void ReleaseNodeRenderBatches(IEnumerable<JellyMatrixMesh.NodeRenderBatch> batches)
	{
		// Each batch goes back on the free stack, so callers must stop using it, since a later
		// acquire can hand it out again.
		foreach (JellyMatrixMesh.NodeRenderBatch batch in batches)
			nodeRenderBatches.ReleaseReusable(batch);
	}
}
