using UnityEngine;

/// <summary>
/// What a collider belongs to: told when its collider moves and, when it is the moving side,
/// of each contact (owner met, signed axis direction of the motion).
/// </summary>
public interface IColliderOwner
{
	ICollider Collider { get; }
	void ColliderMovedToPosition(Vector2 newPosition);
	void OnCollide(IColliderOwner owner, Vector2 direction);
}
