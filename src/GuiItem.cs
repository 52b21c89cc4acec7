using System;
using UnityEngine;

/// <summary>
/// An item of the toolbar, laid out by it and slid by its HideLerp. A tap on it while Active toggles
/// its selection in the toolbar (deselecting falls back to the toolbar's default item).
/// </summary>
public class GuiItem : MasterBehaviour
{
	public HideLerp HideLerp;
	public bool WantsToBeDefualt;
	public Mesh ActiveMarkerMesh;

	GuiTap tap;

	public virtual bool Selected { get; set; }

	public bool Active { get; set; } = true;

	public Bounds Bounds {
		get { return RecursiveAdditions.TotalBounds(gameObject); }
	}

	public Vector3 LocalPosition {
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	public GuiToolbar Toolbar { get; set; }

	public override void Init()
	{
		InitSubComponent(ref HideLerp);
	}

	public override void Setup()
	{
		tap = new GuiTap(gameObject);
	}

	public override void Tick()
	{
		if (tap.PullTap() && Active) {
			Toolbar.ToggleItemSelected(this);
		}
	}

	/// <summary>
	/// Closes what the item opened, then calls completion; a plain item has nothing to close.
	/// </summary>
	public virtual void CloseWithCompletion(Action completion)
	{
		completion();
	}

	public virtual CompoundType GetCompoundType()
	{
		return CompoundType.None;
	}

	public virtual JObjectType GetObjectType()
	{
		return JObjectType.None;
	}
}
