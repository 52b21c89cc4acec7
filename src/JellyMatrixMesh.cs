/*
 * Builds and draws the jelly grid of one section as an 8×8 grid of nodes, each covering a block of
 * matrix cells with one Tile per cell. At rest a node draws a few combined meshes: one per render
 * type and edge flag, one for topgrowths, or a single full quad when every cell has connection
 * value 255. When UpdateMesh finds a node whose tiles no longer match the matrix, or that
 * SetAnimationFlag marked, the node switches to per-tile blends that Render advances each frame.
 * Once every tile reports finished, the node rebuilds its combined meshes, and on the next frame
 * CleanTiles releases the per-tile meshes and blends. InitMatrix must run before UpdateMesh or
 * Render, because they read the matrix and bounds it stores.
 */
using System.Collections.Generic;
using UnityEngine;

public class JellyMatrixMesh
{
    /// <summary>
    /// Nodes per side, so the grid holds 64 nodes and each node covers SectionSize / 8 cells along
    /// each axis.
    /// </summary>
    public const int nodeWidthCount = 8;
    /// <summary>
    /// Durations are compared against Time.time, so they are in seconds. This is the default length
    /// of tile body blends and of the slide-up topgrowth intro, and it is also the delay before a
    /// directional topgrowth starts growing.
    /// </summary>
    private const float BLEND_DURATION = 0.22f;
    /// <summary>
    /// Length of prepare-remove body blends and of the topgrowth sinking that goes with them.
    /// </summary>
    public const float PREPARE_BLEND_DURATION = 0.42f;
    /// <summary>
    /// Length of the topgrowth grow-in and shrink-out animations.
    /// </summary>
    private const float TOPGROWTH_BLEND_DURATION = 0.12f;
    /// <summary>
    /// Target scale for the body and topgrowth when a jelly is prepared for removal.
    /// </summary>
    public const float DOWNSCALE_FACTOR = 0.85f;

    /// <summary>
    /// Set by InitMatrix and read by UpdateMesh and Render, which pass it down to the nodes.
    /// </summary>
    private JellyMatrix matrix;

    private readonly Node[] nodes;

    /// <summary>
    /// Its position is the world offset added to node-local coordinates, both for WorldBounds and
    /// when drawing combined meshes.
    /// </summary>
    private Rect bounds;

    /// <summary>
    /// Cells per node along each axis, fixed in the constructor from the section size.
    /// </summary>
    private Vector2i nodeSize;

    /// <summary>
    /// Shared scratch transform for mesh combining; only its translation entries m03 and m13 are
    /// overwritten, so rotation and scale remain identity.
    /// </summary>
    private static Matrix4x4 _tempTrans = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);

    /// <summary>
    /// Nodes are laid out row-major: index = y * 8 + x, which SetAnimationFlag relies on to find a
    /// node from a cell position.
    /// </summary>
    public JellyMatrixMesh()
    {
        nodes = new Node[nodeWidthCount * nodeWidthCount];

        nodeSize = Jellies.Settings.SectionSize / nodeWidthCount;

        int j = 0;
        for (int y = 0; y < nodeWidthCount; y++)
        {
            for (int x = 0; x < nodeWidthCount; x++)
            {
                // Node origin in section-local cells. With a node size of 4×4, the node at x = 2,
                // y = 1 starts at (8, 4) and sits at index 10.
                nodes[j] = new Node(new Vector2i(x * nodeSize.X, y * nodeSize.Y), nodeSize);
                ++j;
            }
        }
    }

    /// <summary>
    /// Binds the nodes to a matrix and world rectangle and bakes every node's combined meshes
    /// straight away, without any blending.
    /// </summary>
    public void InitMatrix(JellyMatrix matrix, Rect bounds)
    {
        this.matrix = matrix;
        this.bounds = bounds;

        for (int i = 0; i < nodes.Length; i++)
        {
            // Init resets the tiles and computes WorldBounds, so it has to run before
            // UpdateCombineMesh fills the tiles from the matrix.
            nodes[i].Init(bounds.position);
            nodes[i].UpdateCombineMesh(matrix);
        }
    }

    /// <summary>
    /// updateBounds is tested against each node's LocalBounds, so it is given in section-local cell
    /// coordinates, not world coordinates.
    /// </summary>
    public void UpdateMesh(Rect updateBounds)
    {
        foreach (var node in nodes)
        {
            // Because of short-circuiting, only nodes that overlap the changed area are scanned
            // cell by cell, and a blend starts only when that scan finds a difference or the node
            // was marked invalid.
            if (RectExtensions.HitTest(updateBounds, node.LocalBounds) && node.ValidateMeshState(matrix))
            {
                node.StartBlend(matrix);
            }
        }
    }

    /// <summary>
    /// Culls nodes by their WorldBounds against the frustum. Nodes outside it are not advanced, so
    /// their blends resume progress only once they are drawn again.
    /// </summary>
    public void Render(Rect frustum)
    {
        foreach (var node in nodes)
        {
            if (RectExtensions.HitTest(frustum, node.WorldBounds))
            {
                // While blending, every tile draws itself. The node flips back to combined drawing
                // inside RenderAndUpdateBlend once all tiles are finished.
                if (node.IsBlending)
                {
                    node.RenderAndUpdateBlend(matrix);
                }
                else
                {
                    // DirtyTiles is set when a blend completes, so the per-tile mesh holders and
                    // blend meshes are released on the first non-blending frame after that.
                    if (node.DirtyTiles)
                    {
                        node.CleanTiles();
                    }
                    if (node.GotCombinedMeshes)
                    {
                        node.RenderCombinedMeshes(bounds.position, 0f, Vector3.one);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds the owning node by dividing the cell position by nodeSize.X and passes the node-local
    /// cell on. With a node size of 4, position (9, 5) gives row 1, column 2, node index 10, and
    /// local cell (1, 1).
    /// </summary>
    public void SetAnimationFlag(Vector2 position, JellyAnimationFlag animationFlag, int existingConnections = 0)
    {
        int row = (int)position.y / nodeSize.X;
        int column = (int)position.x / nodeSize.X;
        int index = row * nodeWidthCount + column;

        Node node = nodes[index];
        node.SetAnimationFlag(new Vector2i((int)position.x - node.position.X, (int)position.y - node.position.Y), animationFlag, existingConnections);
    }

    /// <summary>
    /// Returns every node's tiles and batches to their pools; InitMatrix is needed before the nodes
    /// are used again.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            nodes[i].Reset();
        }
    }

    /// <summary>
    /// Collects the per-cell meshes of one render type and flag combination inside a node, and
    /// merges them into one dynamic mesh that is drawn with a single call.
    /// </summary>
    public class NodeRenderBatch : IReusable
    {
        public JellyCombineInstanceList<JellyMeshHolder> MeshList;
        public Mesh CombinedMesh;

        public JellyRenderType RenderType;
        public JellyRenderFlags RenderFlags;

        public NodeRenderBatch()
        {
            MeshList = new JellyCombineInstanceList<JellyMeshHolder>();

            CombinedMesh = new Mesh();
            // Marks the mesh as frequently updated, because it is rebuilt each time the node's
            // content changes.
            CombinedMesh.MarkDynamic();
        }

        /// <summary>
        /// Both reuse paths only clear the instance list; the combined mesh object is kept and
        /// overwritten by the next Combine.
        /// </summary>
        public void PrepareForReuse()
        {
            MeshList.Reset();
        }

        public void Reset()
        {
            MeshList.Reset();
        }

        /// <summary>
        /// Takes a combine instance from the shared mesh-holder instance pool and appends it to
        /// this batch's list.
        /// </summary>
        public JellyCombineInstance<JellyMeshHolder> AddNew()
        {
            return MeshList.AddFrom(Jellies.ObjectPool.MeshHolderInstancePool);
        }

        /// <summary>
        /// Returns whether this batch now has geometry, which the node uses to set
        /// GotCombinedMeshes. An empty batch leaves its combined mesh untouched.
        /// </summary>
        public bool Combine()
        {
            if (MeshList.Count > 0)
            {
                CombineListToMesh();
                return true;
            }

            return false;
        }

        private void CombineListToMesh()
        {
            Node.CombineListToMesh(MeshList, CombinedMesh);
        }

        /// <summary>
        /// Draws the combined mesh at the node's world offset. The vertices were combined at matrix
        /// cell positions, so no per-node offset is added here.
        /// </summary>
        public void Render(Vector2 position, float z, Vector3 scale, int layer, bool useStencil)
        {
            if (MeshList.Count == 0)
            {
                return;
            }

            Vector3 pos = position;
            pos.z = z;

            // Batches keyed with NO_EDGE, which holds cells with connection value 255, are drawn
            // with the renderer's no-edge option.
            bool noEdge = (RenderFlags & JellyRenderFlags.NO_EDGE) != 0;

            Jellies.JelliesRenderer.RenderJellyMesh(RenderType, CombinedMesh, pos, scale, layer, 0, useStencil, noEdge);
        }
    }

    /// <summary>
    /// Owns one block of cells. It keeps the baked combined meshes for resting display and one Tile
    /// per cell for animated transitions, and it switches between the two through IsBlending and
    /// DirtyTiles.
    /// </summary>
    public class Node
    {
        public Vector2i position;
        public Vector2i size;

        /// <summary>
        /// WorldBounds is the node rectangle offset by the matrix world position and is used for
        /// culling and tile placement. LocalBounds is in section cells and is used to match update
        /// regions.
        /// </summary>
        public Rect WorldBounds;
        public Rect LocalBounds;

        /// <summary>
        /// One tile per cell, row-major within the node: index = localY * size.X + localX.
        /// </summary>
        public readonly Tile[] tiles;

        public bool IsBlending;
        /// <summary>
        /// Set when a blend has just finished, so that the tiles' leftover mesh holders and blend
        /// meshes get released on the next non-blending frame.
        /// </summary>
        public bool DirtyTiles;

        public bool GotCombinedMeshes;

        /// <summary>
        /// Passed to every tile and batch draw. Nodes created by JellyMatrixMesh always use the
        /// default of true.
        /// </summary>
        private bool useStencil;

        /// <summary>
        /// Set by SetAnimationFlag so that ValidateMeshState reports a change even when the matrix
        /// cells are identical; StartBlend clears it.
        /// </summary>
        private bool invalid;

        private JellyCombineInstanceList<Mesh> topgrowthMeshList;
        public Mesh TopgrowthCombinedMesh;

        /// <summary>
        /// Render batches keyed by render flags in the upper 32 bits and render type in the lower
        /// 32 bits. Batches stay in the dictionary across rebuilds until Reset.
        /// </summary>
        private Dictionary<long, NodeRenderBatch> batches;

        /// <summary>
        /// Fast path used when every cell in the node has connection value 255: one quad mesh,
        /// coloured for a single compound type, replaces all the batches.
        /// </summary>
        private bool fullQuad;
        private Mesh fullQuadMesh;
        private CompoundType fullQuadCompoundType;
        private JellyRenderType fullQuadRenderType;

        public Node(Vector2i position, Vector2i size, bool useStencil = true)
        {
            this.size = size;
            this.position = position;
            this.useStencil = useStencil;

            fullQuadMesh = Jellies.Meshes.JellyMeshLib.GetFullQuadMesh();

            batches = new Dictionary<long, NodeRenderBatch>();

            topgrowthMeshList = new JellyCombineInstanceList<Mesh>();

            LocalBounds = new Rect(new Vector2(position.X, position.Y), new Vector2(size.X, size.Y));
            TopgrowthCombinedMesh = new Mesh();
            TopgrowthCombinedMesh.MarkDynamic();
            GotCombinedMeshes = false;
            IsBlending = false;
            tiles = new Tile[size.X * size.Y];
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i] = new Tile();
            }
        }

        public void Init(Vector3 worldPosition)
        {
            WorldBounds = new Rect(new Vector2(worldPosition.x + position.X, worldPosition.y + position.Y), new Vector2(size.X, size.Y));
            GotCombinedMeshes = false;
            fullQuad = false;

            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i].Reset();
            }
        }

        /// <summary>
        /// Fills a combine instance for one cell: it pops a mesh holder for the cell's connection,
        /// colours it by compound type, and chooses the render type. The same steps are used in
        /// Tile.InitMeshHolder.
        /// </summary>
        public static void PopulateJellyCombineInstance(JellyCombineInstance<JellyMeshHolder> instance, long jelly, Vector2 position)
        {
            int con = (int)Jelly.ConnectionFromInt64(jelly);
            var type = Jelly.CompoundTypeFromInt64(jelly);
            int filled = type.FilledCount;

            instance.Mesh = Jellies.Meshes.JellyMeshLib.GetMeshPoolByConnectionIndex(con).Pop();
            instance.Mesh.Mesh.colors32 = Jellies.Meshes.JellyMeshLib.GetColorBuffer(type, instance.Mesh.Mesh.vertexCount).buffer;

            // A compound with more than one filled part gets a second UV set and the MULTI render
            // type; otherwise the first render type of the compound is used.
            if (filled > 1)
            {
                instance.Mesh.Mesh.uv2 = Jellies.Meshes.JellyMeshLib.GetUvBuffer(filled, instance.Mesh.Mesh.vertexCount);
                instance.Mesh.CurrentRenderType = JellyRenderType.MULTI;
            }
            else
            {
                instance.Mesh.CurrentRenderType = Jelly.GetFirstRenderType(type);
            }

            instance.pos = position;
        }

        /// <summary>
        /// Cells with connection value 255 are batched apart from the rest, so their batch can be
        /// drawn without edges.
        /// </summary>
        private JellyRenderFlags GetRenderFlagsForJelly(long jelly)
        {
            if ((int)Jelly.ConnectionFromInt64(jelly) == 255)
            {
                return JellyRenderFlags.NO_EDGE;
            }
            return JellyRenderFlags.NONE;
        }

        /// <summary>
        /// Rebuilds the node's resting geometry from the matrix and re-bakes every tile to the
        /// matrix state. This is what ValidateMeshState compares against afterwards.
        /// </summary>
        public void UpdateCombineMesh(JellyMatrix matrix)
        {
            // Old instances are cleared first, so cells that changed since the last rebuild do not
            // end up in the new combined meshes.
            topgrowthMeshList.Reset();

            foreach (var kvp in batches)
            {
                kvp.Value.Reset();
            }

            // When the node qualifies as a full quad, the batches stay empty and only the tiles
            // are synced.
            fullQuad = ValidateFullQuad(matrix);

            if (fullQuad)
            {
                // Colour and render type come from the node's first cell and are applied to the
                // entire quad.
                fullQuadCompoundType = Jelly.CompoundTypeFromInt64(matrix[position.X, position.Y]);
                fullQuadRenderType = fullQuadCompoundType.GetRenderType();
                fullQuadMesh.colors32 = Jellies.Meshes.JellyMeshLib.GetColorBuffer(fullQuadCompoundType, fullQuadMesh.vertexCount).buffer;
                fullQuadMesh.uv2 = Jellies.Meshes.JellyMeshLib.GetUvBuffer(fullQuadCompoundType.FilledCount, fullQuadMesh.vertexCount);
                // A full quad always counts as having geometry, because validation already
                // required every cell to be filled.
                GotCombinedMeshes = true;

                for (int j = 0; j < size.Y; j++)
                {
                    int j2 = position.Y + j;
                    for (int k = 0; k < size.X; k++)
                    {
                        int k2 = position.X + k;
                        int currentIndex = (j * size.X) + k;
                        Tile tile = tiles[currentIndex];

                        int currentMIndex = matrix.XYToI(k2, j2);

                        if (!matrix.IsEmpty(currentMIndex))
                        {
                            long jlong = matrix[currentMIndex];

                            tile.SetIndex((int)Jelly.ConnectionFromInt64(jlong), Jelly.CompoundTypeFromInt64(jlong));
                            // Baked resets the tile's topgrowth to its resting state for the new
                            // contents, with no animation.
                            tile.Baked();
                        }
                        else
                        {
                            // Connection -1 together with compound type -1 is how a tile records
                            // an empty cell.
                            tiles[currentIndex].SetIndex(-1, (CompoundType)(-1));
                        }
                    }
                }
            }
            else
            {
                for (int j = 0; j < size.Y; j++)
                {
                    int j2 = position.Y + j;
                    for (int k = 0; k < size.X; k++)
                    {
                        int k2 = position.X + k;
                        int currentIndex = (j * size.X) + k;
                        Tile tile = tiles[currentIndex];

                        int currentMIndex = matrix.XYToI(k2, j2);

                        if (!matrix.IsEmpty(currentMIndex))
                        {
                            long jlong = matrix[currentMIndex];
                            int conInt = (int)Jelly.ConnectionFromInt64(jlong);
                            CompoundType type = Jelly.CompoundTypeFromInt64(jlong);

                            tile.SetIndex(conInt, type);

                            tile.Baked();

                            JellyRenderType renderType = type.GetRenderType();
                            JellyRenderFlags renderFlags = GetRenderFlagsForJelly(jlong);
                            NodeRenderBatch batch = GetRenderBatch(renderType, renderFlags);

                            // Absolute matrix coordinates, not node-local ones. The batch meshes
                            // are therefore drawn at the matrix world position only.
                            Vector2 pos = new Vector2(k2, j2);
                            var instance = batch.AddNew();
                            PopulateJellyCombineInstance(instance, jlong, pos);

                            // A topgrowth is stacked on the cell; CombineListToTopgrowthMesh
                            // places it half a cell right and one cell up from this position.
                            var topgrowth = Jelly.GetValidTopGrowth(conInt, type);
                            if (topgrowth != null)
                            {
                                var topGrowthInstance = topgrowthMeshList.AddFrom(Jellies.ObjectPool.MeshInstancePool);
                                topGrowthInstance.Mesh = topgrowth.mesh;
                                topGrowthInstance.pos = pos;
                            }
                        }
                        else
                        {
                            tiles[currentIndex].SetIndex(-1, (CompoundType)(-1));
                        }
                    }
                }
                // GotCombinedMeshes ends up true only if at least one batch received instances in
                // this rebuild.
                GotCombinedMeshes = false;
                foreach (var kvp in batches)
                {
                    if (kvp.Value.Combine())
                    {
                        GotCombinedMeshes = true;
                    }
                }

                // The topgrowth mesh is rebuilt only when there are topgrowths;
                // RenderCombinedMeshes checks the same count before drawing it.
                if (topgrowthMeshList.Count > 0)
                {
                    CombineListToTopgrowthMesh(topgrowthMeshList, TopgrowthCombinedMesh);
                }
            }
        }

        /// <summary>
        /// Returns the batch for this render type and flag pair, creating one from the pool on
        /// first use.
        /// </summary>
        private NodeRenderBatch GetRenderBatch(JellyRenderType renderType, JellyRenderFlags renderFlags)
        {
            NodeRenderBatch batch;

            // Flags are widened through short into the high half and the type is widened through
            // uint into the low half. Type 3 with flags of value 0 gives key 3, and any nonzero
            // flag moves the key above 2^32.
            long key = ((long)(short)renderFlags << 32) | (uint)((int)renderType);
            if (batches.TryGetValue(key, out batch))
            {
                return batch;
            }

            // The pool is given the type and flags, so the returned batch carries the values used
            // by its Render.
            batch = Jellies.ObjectPool.AcquireNodeRenderBatch(renderType, renderFlags);

            batches[key] = batch;

            return batch;
        }

        /// <summary>
        /// Merges all topgrowth meshes into one and returns each instance to its pool while walking
        /// the list.
        /// </summary>
        public static void CombineListToTopgrowthMesh(JellyCombineInstanceList<Mesh> list, Mesh mesh)
        {
            CombineInstance[] combine = new CombineInstance[list.Count];

            int j = 0;
            var instance = list.First;
            while (instance != null)
            {
                // The next link is read before the instance is released, because releasing returns
                // it to the pool.
                var next = instance.Next;

                combine[j] = new CombineInstance();
                combine[j].mesh = instance.Mesh;
                // Topgrowths are anchored half a cell right and one cell up from the cell origin,
                // matching the offset in Tile.RenderTopgrowth.
                _tempTrans.m03 = instance.pos.x + 0.5f;
                _tempTrans.m13 = instance.pos.y + 1f;
                combine[j].transform = _tempTrans;

                Jellies.ObjectPool.MeshInstancePool.ReleaseReusable(instance);

                instance = next;
                ++j;
            }

            mesh.CombineMeshes(combine);
        }

        /// <summary>
        /// Merges the cell meshes of a batch into one mesh, placed at each cell's matrix position.
        /// Each instance goes back to its pool and each mesh holder is returned as the list is
        /// walked.
        /// </summary>
        public static void CombineListToMesh(JellyCombineInstanceList<JellyMeshHolder> list, Mesh mesh)
        {
            CombineInstance[] combine = new CombineInstance[list.Count];

            int j = 0;
            var instance = list.First;
            while (instance != null)
            {
                var next = instance.Next;

                combine[j] = new CombineInstance();
                combine[j].mesh = instance.Mesh.Mesh;
                _tempTrans.m03 = instance.pos.x;
                _tempTrans.m13 = instance.pos.y;
                combine[j].transform = _tempTrans;

                Jellies.ObjectPool.MeshHolderInstancePool.ReleaseReusable(instance);
                instance.Mesh.Return();

                instance = next;
                ++j;
            }

            mesh.CombineMeshes(combine);
        }

        /// <summary>
        /// True only if every cell of the node is filled and has connection value 255; the first
        /// empty or differently connected cell returns false. Compound types are not compared.
        /// </summary>
        public bool ValidateFullQuad(JellyMatrix matrix)
        {
            for (int j = 0; j < size.Y; j++)
            {
                int j2 = position.Y + j;
                for (int k = 0; k < size.X; k++)
                {
                    int k2 = position.X + k;
                    int currentIndex = matrix.XYToI(k2, j2);

                    if (!matrix.IsEmpty(currentIndex))
                    {
                        if (Jelly.ConnectionFromInt64(matrix[currentIndex]) != 255)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True when the node needs a blend: it was marked invalid, a tile's connection or compound
        /// type differs from the matrix, or a tile still holds a jelly whose cell is now empty.
        /// </summary>
        public bool ValidateMeshState(JellyMatrix matrix)
        {
            if (invalid) { return true; }

            for (int k2 = 0; k2 < size.X; k2++)
            {
                int k = position.X + k2;
                for (int j2 = 0; j2 < size.Y; j2++)
                {
                    int j = position.Y + j2;
                    // The loop runs column-first, but the tile index is still computed row-major,
                    // so it matches the layout used by UpdateCombineMesh.
                    int currentIndex = (j2 * size.X) + k2;

                    if (!matrix.IsEmpty(k, j))
                    {
                        if (tiles[currentIndex].connectionIndex != Jelly.ConnectionFromInt64(matrix[k, j])
                            || tiles[currentIndex].compoundType != Jelly.CompoundTypeFromInt64(matrix[k, j]))
                        {
                            return true;
                        }
                    }
                    else if (tiles[currentIndex].connectionIndex != -1)
                    {
                        // Connection -1 is the tile's empty marker, so anything else here means a
                        // jelly was removed.
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Puts the node into per-tile mode. Each tile compares its baked state with the matrix and
        /// starts whatever animation the difference and its animation flag call for.
        /// </summary>
        public void StartBlend(JellyMatrix matrix)
        {
            invalid = false;
            IsBlending = true;
            for (int k2 = 0; k2 < size.X; k2++)
            {
                int k = position.X + k2;
                for (int j2 = 0; j2 < size.Y; j2++)
                {
                    int j = position.Y + j2;
                    int j3 = (j2 * size.X) + k2;

                    // The raw cell value is read even for empty cells; emptiness is passed
                    // separately, so the decoded fields of empty cells drive no decision on their
                    // own.
                    long l = matrix[k, j];

                    tiles[j3].StartBlendTo(Jelly.ConnectionFromInt64(l), Jelly.CompoundTypeFromInt64(l), matrix.IsEmpty(k, j), WorldBounds.position + new Vector2(k2, j2));
                }
            }
        }

        /// <summary>
        /// Draws each tile for this frame and counts the ones whose body blend and topgrowth
        /// animation are both finished. An empty, settled tile counts as finished.
        /// </summary>
        public void RenderAndUpdateBlend(JellyMatrix matrix)
        {
            int renderedCount = 0;
            for (int k2 = 0; k2 < size.X; k2++)
            {
                for (int j2 = 0; j2 < size.Y; j2++)
                {
                    int j3 = (j2 * size.X) + k2;

                    var tile = tiles[j3];

                    Vector2 pos = WorldBounds.position + new Vector2(k2, j2);

                    if (tile.Render(pos, useStencil))
                    {
                        ++renderedCount;
                    }
                }
            }

            // Only when every tile has finished does the node leave blending. One tile still
            // animating keeps the whole node in per-tile mode.
            if (renderedCount == tiles.Length)
            {
                DirtyTiles = true;
                IsBlending = false;

                // Re-bakes from the current matrix, so any changes made during the blend are
                // picked up in the combined meshes.
                UpdateCombineMesh(matrix);
            }
        }

        /// <summary>
        /// Drops the per-tile mesh holders and blend meshes once the combined meshes have taken
        /// over drawing.
        /// </summary>
        public void CleanTiles()
        {
            foreach (var tile in tiles)
            {
                tile.ReleaseMeshHolder();
                tile.StopBlend();
            }
            DirtyTiles = false;
        }

        /// <summary>
        /// Records a one-shot animation hint for one node-local cell. It is read by the next
        /// StartBlendTo and then cleared.
        /// </summary>
        public void SetAnimationFlag(Vector2i position, JellyAnimationFlag animationFlag, int existingConnections = 0)
        {
            int index = position.Y * size.X + position.X;

            tiles[index].CurrentAnimationFlag = animationFlag;
            tiles[index].existingConnectionIndex = existingConnections;

            // Forces the next UpdateMesh that covers this node to start a blend, even when the
            // matrix did not change.
            invalid = true;
        }

        /// <summary>
        /// Draws the resting geometry at the given world offset, either the full quad or every
        /// batch, and then the topgrowth mesh if there is one.
        /// </summary>
        public void RenderCombinedMeshes(Vector2 position, float z, Vector3 scale, bool RenderTopgrowth = true, int layer = 0)
        {
            if (fullQuad)
            {
                // The quad mesh is local to the node, so the node's LocalBounds offset is added
                // here, unlike the batches, whose vertices are already in matrix coordinates.
                Vector3 pos = position + LocalBounds.position;
                pos.z = z;

                Jellies.JelliesRenderer.RenderJellyMesh(fullQuadRenderType, fullQuadMesh, pos, scale, layer, 0, useStencil, true);
            }
            else
            {
                foreach (var kvp in batches)
                {
                    kvp.Value.Render(position, z, scale, layer, useStencil);
                }
            }

            if (RenderTopgrowth && topgrowthMeshList.Count > 0)
            {
                Jellies.JelliesRenderer.RenderJellyTopgrowthMesh(TopgrowthCombinedMesh, position, z, scale, layer);
            }
        }

        /// <summary>
        /// Returns tile resources, batches and topgrowth instances to their pools; Init and
        /// UpdateCombineMesh are needed before the node is drawn again.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i].Reset();
            }

            // The batches go back to the pool as a group, and the dictionary is then cleared, so
            // the next rebuild acquires fresh ones.
            Jellies.ObjectPool.ReleaseNodeRenderBatches(batches.Values);

            batches.Clear();
            topgrowthMeshList.Reset();
        }
    }

    /// <summary>
    /// Holds one cell's displayed state and animates it between states: a body blend through a
    /// pooled blend mesh, a static mesh holder once settled, and a topgrowth with its own timed
    /// scale and offset.
    /// </summary>
    public class Tile
    {
        /// <summary>
        /// Connection -1 means the tile is empty. The prev fields hold the values from before the
        /// last SetIndex.
        /// </summary>
        public int connectionIndex;
        public int prevConnectionIndex;
        /// <summary>
        /// Connection supplied with an animation flag; used as one end of the new-jelly and
        /// prepare-remove-connection blends.
        /// </summary>
        public int existingConnectionIndex;
        public CompoundType compoundType;
        public CompoundType prevCompoundType;

        public JellyBlendMesh BlendMesh;
        /// <summary>
        /// Start and duration are in Time.time seconds; a blend's progress is (Time.time -
        /// BlendStartTime) / BlendDuration, clamped to 0..1.
        /// </summary>
        public float BlendStartTime;
        public float BlendDuration;
        public AnimationCurve BlendCurve = Jellies.Meshes.JellyMergeCurve;

        private JellyMeshHolder meshHolder;

        /// <summary>
        /// CurrentAnimationFlag is consumed by StartBlendTo, which copies it into PrevAnimationFlag
        /// and clears it; StopBlend also clears it.
        /// </summary>
        public JellyAnimationFlag CurrentAnimationFlag;
        public JellyAnimationFlag PrevAnimationFlag;

        /// <summary>
        /// Assigning a holder while another one is held logs an error, because the old holder would
        /// never be returned to its pool.
        /// </summary>
        public JellyMeshHolder MeshHolder
        {
            get { return meshHolder; }
            set
            {
                if (meshHolder != null && value != null)
                {
                    Debug.LogError("OH NO! leaking meshholders");
                }
                meshHolder = value;
            }
        }

        /// <summary>
        /// The topgrowth currently on the tile; disapperTopgrowth is the one shrinking away. While
        /// a disappearing one animates, only it is drawn.
        /// </summary>
        private TopgrowthBlueprint topgrowth;

        private Vector3 topgrowthToScale = Vector3.one;
        private TopgrowthBlueprint disapperTopgrowth;
        /// <summary>
        /// A topgrowthTime of 0 means the topgrowth is drawn at rest with the "to" position and
        /// scale; any other value is the animation start time.
        /// </summary>
        private float topgrowthTime;
        private float topgrowthDuration;

        private Vector3 topgrowthFromScale;

        private Vector2 topgrowthFromPos;
        private Vector2 topgrowthToPos;
        private AnimationCurve topgrowthCurve;

        /// <summary>
        /// Returns the tile to empty, releasing any blend mesh and mesh holder and dropping all
        /// topgrowth state.
        /// </summary>
        public void Reset()
        {
            connectionIndex = -1;
            prevConnectionIndex = -1;
            StopBlend();

            ReleaseMeshHolder();

            topgrowth = null;
            disapperTopgrowth = null;

            topgrowthDuration = topgrowthTime = 0;

            PrevAnimationFlag = JellyAnimationFlag.NONE;
        }

        /// <summary>
        /// Shifts the current values into the prev fields before storing the new ones, so callers
        /// can compare old and new right after.
        /// </summary>
        public void SetIndex(int newIndex, CompoundType newCompoundType)
        {
            prevConnectionIndex = connectionIndex;
            connectionIndex = newIndex;

            prevCompoundType = compoundType;
            compoundType = newCompoundType;
        }

        /// <summary>
        /// Syncs the topgrowth to the baked contents with no animation, at rest in place and at
        /// full scale.
        /// </summary>
        public void Baked()
        {
            disapperTopgrowth = null;

            topgrowth = Jelly.GetValidTopGrowth(connectionIndex, compoundType);
            topgrowthFromPos = topgrowthToPos = Vector2.zero;
            topgrowthToScale = Vector3.one;
            topgrowthTime = 0;

            PrevAnimationFlag = JellyAnimationFlag.NONE;
        }

        /// <summary>
        /// Decides the animation for moving from the current state to the matrix state. The
        /// topgrowth is handled first, then the body, by whether a blend is already running,
        /// whether the target is empty, and what changed; the flag hint picks particles and blend
        /// styles.
        /// </summary>
        public void StartBlendTo(int nextConnectionIndex, CompoundType nextCompoundType, bool nextIsEmpty, Vector2 pos)
        {
            // Computed before SetIndex changes anything, so it compares the old state with the new
            // one.
            bool isChanged = connectionIndex != nextConnectionIndex || compoundType != nextCompoundType;

            if (topgrowth != null)
            {
                if (isChanged)
                {
                    var tempTopGrowth = Jelly.GetValidTopGrowth(nextConnectionIndex, nextCompoundType);
                    if (tempTopGrowth != null)
                    {
                        // The same topgrowth kept across a change is left alone, unless a
                        // directional appearance asks for its intro to be replayed.
                        if (tempTopGrowth != topgrowth || CurrentAnimationFlag == JellyAnimationFlag.APPEAR_WITH_DIRECTION)
                        {
                            topgrowth = tempTopGrowth;
                            StartTopgrowthIntro();
                        }
                    }
                    else
                    {
                        // A topgrowth that vanishes from a tile that stays filled shrinks away. If
                        // the cell empties, or a directional appearance replaces it, it is dropped
                        // without an outro.
                        if (!nextIsEmpty && CurrentAnimationFlag != JellyAnimationFlag.APPEAR_WITH_DIRECTION)
                        {
                            StartTopgrowthOutro();
                        }
                        else
                        {
                            topgrowthTime = 0;
                        }
                        topgrowth = null;
                    }
                }                
            }
            else if (!nextIsEmpty)
            {
                var tempTopGrowth = Jelly.GetValidTopGrowth(nextConnectionIndex, nextCompoundType);
                if (tempTopGrowth != null)
                {
                    topgrowth = tempTopGrowth;
                    // A jelly arriving by move shows its topgrowth without the intro animation.
                    if (CurrentAnimationFlag != JellyAnimationFlag.APPEAR_AS_MOVED)
                    {
                        StartTopgrowthIntro();
                    }
                }
            }

            // A blend already running is redirected or cut short instead of acquiring a new blend
            // mesh.
            if (BlendMesh != null)
            {
                if (!nextIsEmpty)
                {
                    ReleaseMeshHolder();
                    SetIndex(nextConnectionIndex, nextCompoundType);
                    // A change of compound type restarts the standard blend on the existing blend
                    // mesh; a change of connection only, with the same type, snaps by stopping the
                    // blend.
                    if (prevCompoundType != compoundType)
                    {
                        _StartStdBlend();
                        if (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_WITH_DIRECTION)
                        {
                            FireParticles(pos, ref Jellies.Particles.DirectionalJellyReplace);
                        }
                    }
                    else if (connectionIndex != prevConnectionIndex)
                    {
                        StopBlend();
                    }
                    else if (PrevAnimationFlag != CurrentAnimationFlag)
                    {
                        // No content change, but a new flag, such as a prepare-remove hint, can
                        // start a prepare blend.
                        CheckForPrepareBlends();
                    }
                }
                else if (connectionIndex != -1)
                {
                    // The cell became empty while blending: the tile is cleared, particles fire
                    // unless the jelly was picked up, and the blend stops at once.
                    SetIndex(-1, (CompoundType)(-1));
                    if (CurrentAnimationFlag != JellyAnimationFlag.REMOVE_AS_PICKED_UP)
                    {
                        FireParticles(pos, ref Jellies.Particles.DestroyJelly);
                    }
                    StopBlend();
                }
            }
            else if (!nextIsEmpty)
            {
                if (isChanged)
                {
                    ReleaseMeshHolder();
                    SetIndex(nextConnectionIndex, nextCompoundType);

                    // A jelly that appears in an empty cell, or that changes compound type, gets a
                    // fresh blend mesh; a change of connection only takes the transition blend.
                    if (prevConnectionIndex == -1 || prevCompoundType != compoundType)
                    {
                        GetNewBlendMesh();
                        _StartStdBlend();

                        // Particles depend on whether the cell held a jelly before: replacement
                        // effects for an occupied cell, and appear or drop effects for an empty
                        // one.
                        if (prevConnectionIndex != -1)
                        {
                            if (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_WITH_DIRECTION)
                            {
                                FireParticles(pos, ref Jellies.Particles.DirectionalJellyReplace);
                            }
                        }
                        else
                        {
                            if (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_WITH_DIRECTION)
                            {
                                FireParticles(pos, ref Jellies.Particles.DirectionalJellyAppear);
                            }
                            if (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_AS_REAPPER || CurrentAnimationFlag == JellyAnimationFlag.APPEAR_AS_POPUP)
                            {
                                // GetNewBlendMesh calls StopBlend, which also clears
                                // CurrentAnimationFlag, so from here on the flag reads NONE for
                                // the rest of this call.
                                GetNewBlendMesh();
                                StartReapperBlend();
                                FireParticles(pos, ref Jellies.Particles.PopupJelly);
                            }
                            else if (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_AS_MOVED || CurrentAnimationFlag == JellyAnimationFlag.APPEAR_AS_NEW)
                            {
                                FireParticles(pos, ref Jellies.Particles.DroppedJelly);
                            }
                        }
                    }
                    else
                    {
                        GetNewBlendMesh();
                        StartTransitionBlend(false);
                    }
                }
                else
                {
                    // Unchanged contents: only an animation hint can cause an effect.
                    CheckForPrepareBlends();
                }
                // Merge creation particles fire whenever a filled cell carries the merge hint,
                // whatever blend was picked above.
                if (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_AS_MERGE)
                {
                    FireParticles(pos, ref Jellies.Particles.CreateJelly);
                }
            }
            else if (connectionIndex != -1)
            {
                // Cell emptied with no blend running: the static mesh is returned and destroy
                // particles fire unless the jelly was picked up.
                ReleaseMeshHolder();
                SetIndex(-1, (CompoundType)(-1));
                if (CurrentAnimationFlag != JellyAnimationFlag.REMOVE_AS_PICKED_UP)
                {
                    FireParticles(pos, ref Jellies.Particles.DestroyJelly);
                }
            }

            // Flags apply to one StartBlendTo call only. The previous one is kept so
            // CheckForPrepareBlends can tell a repeated prepare hint from a new one.
            PrevAnimationFlag = CurrentAnimationFlag;
            CurrentAnimationFlag = JellyAnimationFlag.NONE;
        }

        /// <summary>
        /// Releases any current blend mesh first, so the pool gets it back before a new one is
        /// taken.
        /// </summary>
        private void GetNewBlendMesh()
        {
            StopBlend();
            BlendMesh = Jellies.ObjectPool.BlendMeshPool.AcquireReusable();
        }

        private static void FireParticles(Vector3 pos, ref ParticleEffect effect)
        {
            // Centres the effect in the cell and moves it toward the camera on z.
            Vector3 position = new Vector3(0.5f, 0.5f, -1f) + pos;
            Jellies.Particles.FireEffect(ref effect, position);
        }

        /// <summary>
        /// Starts the shrink that signals an upcoming removal. A prepare-remove hint repeated while
        /// its blend is running does not restart it.
        /// </summary>
        private void CheckForPrepareBlends()
        {
            if (CurrentAnimationFlag == JellyAnimationFlag.PREPARE_REMOVE)
            {
                if (BlendMesh == null)
                {
                    GetNewBlendMesh();
                }
                else if (PrevAnimationFlag == JellyAnimationFlag.PREPARE_REMOVE)
                {
                    // Returning here keeps the running prepare animation going rather than
                    // starting it over from the beginning.
                    return;
                }
                StartPrepareRemoveBlend();

                if (topgrowth != null)
                {
                    StartTopgrowthPrepareForRemove();
                }
            }
            else if (CurrentAnimationFlag == JellyAnimationFlag.PREPARE_REMOVE_CONNECTION)
            {
                if (BlendMesh == null)
                {
                    GetNewBlendMesh();
                }
                else if (PrevAnimationFlag == JellyAnimationFlag.PREPARE_REMOVE)
                {
                    return;
                }
                StartPrepareRemoveConnectionBlend();
            }
        }

        /// <summary>
        /// Shrinks the old topgrowth's height from 1 to 0 in place, keeping it in disapperTopgrowth
        /// so it can still be drawn while topgrowth is cleared.
        /// </summary>
        private void StartTopgrowthOutro()
        {
            disapperTopgrowth = topgrowth;
            topgrowthFromPos = topgrowthToPos = Vector2.zero;
            topgrowthFromScale = Vector3.one;
            topgrowthToScale = new Vector3(1, 0f, 1);
            topgrowthTime = Time.time;
            topgrowthDuration = TOPGROWTH_BLEND_DURATION;
            topgrowthCurve = Jellies.Meshes.JellyMergeCurve;
        }
        /// <summary>
        /// Sets up the topgrowth appearing: it slides up from one cell below at full scale when
        /// AppersUp holds, and otherwise grows in height from 0.
        /// </summary>
        private void StartTopgrowthIntro()
        {
            topgrowthFromPos = topgrowthToPos = Vector2.zero;
            topgrowthToScale = Vector3.one;

            if (AppersUp())
            {
                topgrowthFromScale = Vector3.one;
                topgrowthFromPos = Vector2.down;
                topgrowthTime = Time.time;
                topgrowthDuration = BLEND_DURATION;
            }
            else
            {
                topgrowthFromScale = new Vector3(1, 0, 1);
                // A directional appearance delays growth by BLEND_DURATION. Progress clamps to 0
                // until then, so the height stays 0 while the body blend plays.
                topgrowthTime = Time.time + (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_WITH_DIRECTION ? BLEND_DURATION : 0);
                topgrowthDuration = TOPGROWTH_BLEND_DURATION;
            }
            topgrowthCurve = Jellies.Meshes.JellyMergeCurve;
        }

        /// <summary>
        /// Sinks the topgrowth by 0.1 of a cell and scales it to 0.85 over the prepare duration, in
        /// step with the body's prepare-remove blend.
        /// </summary>
        private void StartTopgrowthPrepareForRemove()
        {
            topgrowthFromPos = Vector2.zero;
            topgrowthToPos = Vector2.down * 0.1f;
            topgrowthFromScale = Vector3.one;
            topgrowthToScale = Vector3.one * DOWNSCALE_FACTOR;
            topgrowthDuration = PREPARE_BLEND_DURATION;
            topgrowthTime = Time.time;
            topgrowthCurve = Jellies.Meshes.JellyPrepareCurve;
        }

        /// <summary>
        /// True only for a directional appearance where the negated last draw direction is down,
        /// that is, the draw direction pointed up.
        /// </summary>
        private bool AppersUp()
        {
            return CurrentAnimationFlag == JellyAnimationFlag.APPEAR_WITH_DIRECTION
                && -Jellies.GuiManager.DrawItem.LastDrawDirection == Vector2.down;
        }

        /// <summary>
        /// Only directional and moved appearances set blend meshes here; other flags leave the
        /// blend mesh as it is.
        /// </summary>
        private void _StartStdBlend()
        {
            if (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_WITH_DIRECTION)
            {
                StartDirectionBlend();
            }
            else if (CurrentAnimationFlag == JellyAnimationFlag.APPEAR_AS_MOVED)
            {
                StartNewBlend();
            }
        }

        /// <summary>
        /// Draws this tile for one frame and advances its animations. It returns true once the body
        /// blend has ended or there is none, and the topgrowth animation is done;
        /// RenderAndUpdateBlend counts these results.
        /// </summary>
        public bool Render(Vector2 position, bool stencil)
        {
            bool tileFinished = false;

            Vector3 pos = new Vector3(position.x, position.y, 0);
            if (BlendMesh != null)
            {
                // With a duration of 0.22 and 0.11 s elapsed, progress is 0.5 and is then shaped
                // by the blend curve.
                float blendPercentage = Mathf.Clamp01((Time.time - BlendStartTime) / BlendDuration);
                float curveBlend = BlendCurve.Evaluate(blendPercentage);

                // At the end of the blend the tile draws its static mesh in the same frame, so the
                // jelly does not blink out when the blend mesh is released.
                if (blendPercentage >= 1)
                {
                    StopBlend();

                    if (connectionIndex != -1)
                    {
                        if (MeshHolder == null)
                        {
                            InitMeshHolder();
                        }
                        Jellies.JelliesRenderer.RenderJellyMesh(MeshHolder.CurrentRenderType, MeshHolder.Mesh, pos, 0, stencil);
                    }
                    tileFinished = true;
                }
                else
                {
                    // The blend mesh produces the interpolated geometry for the curve value and is
                    // drawn with the sort order chosen when the blend started.
                    Mesh mesh = BlendMesh.Blend(curveBlend);

                    Jellies.JelliesRenderer.RenderJellyMesh(BlendMesh.CurrentRenderType, mesh, pos, Vector3.one, 0, BlendMesh.CurrentSort, stencil);
                }
            }
            else if (connectionIndex != -1)
            {
                if (MeshHolder == null)
                {
                    InitMeshHolder();
                }
                Jellies.JelliesRenderer.RenderJellyMesh(MeshHolder.CurrentRenderType, MeshHolder.Mesh, pos, 0, stencil);
                tileFinished = true;
            }
            else
            {
                tileFinished = true;
            }

            // Starts as finished, so a tile with no topgrowth, or with one at rest, does not hold
            // the node in blending mode.
            bool toFinished = true;
            if (disapperTopgrowth != null)
            {
                float timeP = Mathf.Clamp01((Time.time - topgrowthTime) / topgrowthDuration);
                float curveP = topgrowthCurve.Evaluate(timeP);
                if (timeP < 1)
                {
                    toFinished = false;
                    Vector3 currentScale = Vector3.Lerp(topgrowthFromScale, topgrowthToScale, curveP);
                    Vector2 cPos = position + Vector2.Lerp(topgrowthFromPos, topgrowthToPos, curveP);

                    RenderTopgrowth(disapperTopgrowth, cPos, currentScale);
                }
                else
                {
                    // Once the outro completes, the disappearing topgrowth is dropped, and the
                    // current topgrowth, if any, is drawn from the next frame on.
                    disapperTopgrowth = null;
                }
            }
            else if (topgrowth != null)
            {
                // A topgrowth at rest is drawn with the stored final offset and scale.
                if (topgrowthTime == 0)
                {
                    RenderTopgrowth(topgrowth, position + topgrowthToPos, topgrowthToScale);
                }
                else
                {
                    float timeP = Mathf.Clamp01((Time.time - topgrowthTime) / topgrowthDuration);
                    float curveP = topgrowthCurve.Evaluate(timeP);
                    Vector3 currentScale = Vector3.Lerp(topgrowthFromScale, topgrowthToScale, curveP);
                    Vector2 cPos = Vector2.Lerp(topgrowthFromPos, topgrowthToPos, curveP);

                    if (timeP < 1)
                    {
                        toFinished = false;
                        RenderTopgrowth(topgrowth, position + cPos, currentScale);
                    }
                    else
                    {
                        // The end values are stored as the resting state, so later frames draw
                        // exactly where the animation stopped.
                        topgrowthToPos = cPos;
                        topgrowthToScale = currentScale;
                        RenderTopgrowth(topgrowth, position + topgrowthToPos, topgrowthToScale);
                    }

                }
            }

            // The node counts a tile as done only when both its body and its topgrowth have
            // settled.
            return (tileFinished && toFinished);
        }

        /// <summary>
        /// Uses the same half-cell right and one-cell up anchor as the combined topgrowth mesh, so
        /// the two line up when the node switches between them.
        /// </summary>
        private void RenderTopgrowth(TopgrowthBlueprint tg, Vector2 position, Vector3 scale)
        {
            Jellies.JelliesRenderer.RenderJellyTopgrowthMesh(tg.mesh, position + new Vector2(0.5f, 1f), 0f, scale, 0);
        }

        /// <summary>
        /// Replaces any held mesh holder with one for the current connection, coloured and typed
        /// the same way as PopulateJellyCombineInstance.
        /// </summary>
        public void InitMeshHolder()
        {
            ReleaseMeshHolder();

            MeshHolder = Jellies.Meshes.JellyMeshLib.GetMeshPoolByConnectionIndex(connectionIndex).Pop();
            MeshHolder.Mesh.colors32 = Jellies.Meshes.JellyMeshLib.GetColorBuffer(compoundType, MeshHolder.Mesh.vertexCount).buffer;
            int filled = compoundType.FilledCount;
            if (filled > 1)
            {
                MeshHolder.Mesh.uv2 = Jellies.Meshes.JellyMeshLib.GetUvBuffer(filled, MeshHolder.Mesh.vertexCount);
                MeshHolder.CurrentRenderType = JellyRenderType.MULTI;
            }
            else
            {
                MeshHolder.CurrentRenderType = Jelly.GetFirstRenderType(compoundType);
            }
        } 

        /// <summary>
        /// Blends from the current connection's shape to the shape of connection 0, passing a zero
        /// vector and a 0.85 scale, with the prepare curve and duration.
        /// </summary>
        public void StartPrepareRemoveBlend()
        {
            BlendMesh.SetBlendMeshesTo(Jellies.Meshes.JellyMeshLib.GetBlendMeshByConnectionIndex(connectionIndex),
                Jellies.Meshes.JellyMeshLib.GetBlendMeshByConnectionIndex(0),
                Vector3.zero, Vector3.one * DOWNSCALE_FACTOR);
            _SetStdBlendParam(false, Jellies.Meshes.JellyPrepareCurve, PREPARE_BLEND_DURATION);
        }

        /// <summary>
        /// Blends from the current connection toward the connection supplied with the animation
        /// flag, using the prepare curve and duration.
        /// </summary>
        public void StartPrepareRemoveConnectionBlend()
        {
            _StartStdBlend(connectionIndex, existingConnectionIndex,
                Jellies.Meshes.JellyPrepareCurve,
                PREPARE_BLEND_DURATION);
        }

        /// <summary>
        /// Blends from the connection supplied with the flag to the new current connection, at the
        /// default duration and curve.
        /// </summary>
        public void StartNewBlend()
        {
            _StartStdBlend(existingConnectionIndex, connectionIndex);
        }

        /// <summary>
        /// The soft path continues from the blend mesh's present shape toward the new connection,
        /// and only when the previous hint was prepare-remove-connection; otherwise it blends from
        /// the previous connection to the current one.
        /// </summary>
        public void StartTransitionBlend(bool canSoftBlend)
        {
            if (canSoftBlend && PrevAnimationFlag == JellyAnimationFlag.PREPARE_REMOVE_CONNECTION)
            {
                BlendMesh.SetFromCurrentBlendMesh(Jellies.Meshes.JellyMeshLib.GetBlendMeshByConnectionIndex(connectionIndex));
                _SetStdBlendParam(false);
            }
            else
            {
                _StartStdBlend(prevConnectionIndex, connectionIndex);
            }
        }

        /// <summary>
        /// Uses the current shape at both ends with a zero vector and 0.6 scale, and draws it with
        /// the background sort order.
        /// </summary>
        public void StartReapperBlend()
        {
            var meshA = Jellies.Meshes.JellyMeshLib.GetBlendMeshByConnectionIndex(connectionIndex);
            BlendMesh.SetBlendMeshes(meshA, meshA, Vector3.zero, new Vector3(0.6f, 0.6f, 0.6f));
            _SetStdBlendParam(true);
        }

        /// <summary>
        /// Blends the current shape with itself, offset by the negated draw direction. The scale is
        /// halved along the axis of movement: a direction of (1, 0) gives scale (0.5, 1, 0).
        /// </summary>
        public void StartDirectionBlend()
        {
            var dir = GetInteractiveBlendDircetion();
            var meshA = Jellies.Meshes.JellyMeshLib.GetBlendMeshByConnectionIndex(connectionIndex);
            BlendMesh.SetBlendMeshes(meshA, meshA, dir, new Vector3(dir.x == 0 ? 1 : 0.5f, dir.y == 0 ? 1 : 0.5f));
            _SetStdBlendParam(true);
        }

        /// <summary>
        /// Sets blend meshes for two connection indices and starts timing; the curve and duration
        /// default to the merge curve and BLEND_DURATION.
        /// </summary>
        private void _StartStdBlend(int indexA, int indexB, AnimationCurve curve = null, float durations = BLEND_DURATION)
        {
            BlendMesh.SetBlendMeshes(Jellies.Meshes.JellyMeshLib.GetBlendMeshByConnectionIndex(indexA), Jellies.Meshes.JellyMeshLib.GetBlendMeshByConnectionIndex(indexB));
            _SetStdBlendParam(false, curve, durations);
        }

        /// <summary>
        /// Colours and types the blend mesh for the current compound type, then starts the clock at
        /// Time.time; a null curve selects the merge curve.
        /// </summary>
        private void _SetStdBlendParam(bool background, AnimationCurve curve = null, float durations = BLEND_DURATION)
        {
            ResolveBlendMeshAttri(background);

            BlendStartTime = Time.time;
            BlendDuration = durations;
            BlendCurve = curve == null ? Jellies.Meshes.JellyMergeCurve : curve;
        }

        /// <summary>
        /// Same colouring rules as a static mesh holder. The second UV set is cleared for
        /// single-part compounds, so a previous multi-part blend leaves no stale UVs.
        /// </summary>
        private void ResolveBlendMeshAttri(bool background)
        {
            BlendMesh.Color32 = Jellies.Meshes.JellyMeshLib.GetColorBuffer(compoundType, BlendMesh.GetMesh().vertexCount).buffer;
            int filled = compoundType.FilledCount;
            if (filled > 1)
            {                
                BlendMesh.Uv2 = Jellies.Meshes.JellyMeshLib.GetUvBuffer(filled, BlendMesh.GetMesh().vertexCount);
                BlendMesh.CurrentRenderType = JellyRenderType.MULTI;
            }
            else
            {
                BlendMesh.Uv2 = null;
                BlendMesh.CurrentRenderType = Jelly.GetFirstRenderType(compoundType);
            }
            // Background blends use sort order 10, all other blends use 0.
            BlendMesh.CurrentSort = background ? 10 : 0;
        }

        /// <summary>
        /// Returns the blend mesh to its pool and clears the pending animation flag. Doing nothing
        /// when no blend is running makes it safe to call repeatedly.
        /// </summary>
        public void StopBlend()
        {
            if (BlendMesh != null)
            {
                Jellies.ObjectPool.BlendMeshPool.ReleaseReusable(BlendMesh);
                BlendMesh = null;
                BlendStartTime = 0;
                BlendCurve = Jellies.Meshes.JellyMergeCurve;
                CurrentAnimationFlag = JellyAnimationFlag.NONE;
            }
        }

        /// <summary>
        /// Writes the field directly, since assigning null through the property is not needed to
        /// avoid the leak check.
        /// </summary>
        public void ReleaseMeshHolder()
        {
            if (MeshHolder != null)
            {
                MeshHolder.Return();
                meshHolder = null;
            }
        }

        /// <summary>
        /// The negated last draw direction, with z set to 0.5, is passed as the offset for
        /// directional blends.
        /// </summary>
        private static Vector3 GetInteractiveBlendDircetion()
        {
            Vector3 dir = -Jellies.GuiManager.DrawItem.LastDrawDirection;
            dir.z = 0.5f;
            return dir;
        }
    }
}
