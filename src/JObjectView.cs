/*
 * Supplies the shared view behaviour for placeable objects: dragging between the GUI toolbar and
 * the world, easing between GUI and world scale, tap and magic triggers, and short scale
 * animations. SetRootObject must run before Tick or any drag, since both read rootObject, and
 * Setup caches the camera the InGameCamera setter uses. A drag starts in StartMoveing, follows the
 * pan in Tick and ends in EndMove. In the world, the object then animates to its target and is
 * re-added to the realm.
 */
using System;
using System.Collections;
using UnityEngine;

public class JObjectView : MasterBehaviour
{
    public const float GuiScaleFactor = 0.6f;
    public const float MovingZ = -4f;
    private const float TOGGLE_DELAY = 0.05f;

    [HideInInspector]
    public JObject rootObject;
    public JObjectInput Input;

    public SAEffect TriggerSound;
    public ParticleSystem TriggerParticles;
    public Animator TriggerAnimator;
    public string TriggerCondition;
    public bool TriggerOnTap;
    public bool TriggerOnMagic;
    public bool Toggle;
    public SAEffect[] SoundEffects;
    public ParticleSystem[] ParticleEffects;

    [HideInInspector]
    public Vector3 offset = new Vector3(0.5f, 0f, 0f);
    [HideInInspector]
    public float Scale = 1f;
    [HideInInspector]
    public bool CanPushCamera = true;
    [HideInInspector]
    private bool isMovingIntoPosition;
    private bool isMovedByUser;
    private Vector3 moveTarget;
    private Vector3 moveToGridPos;
    [HideInInspector]
    public bool Locked;
    private GameCamera gameCamera;
    private float targetScale;
    private bool isAnimatingScale;
    private Vector3 orgPos;
    private float guiScale;
    /// <summary>
    /// Starting at -TOGGLE_DELAY lets the first toggle pass the debounce once any time has elapsed.
    /// </summary>
    private float lastToggleTime = -TOGGLE_DELAY;

    [HideInInspector]
    public Action<JObjectView> OnRelease;

    /// <summary>
    /// The getter reads rootObject's flag, and the setter never assigns it, so the layer and target
    /// scale applied at the end follow that flag. The setter moves the collider into the other
    /// camera's space and picks a Scale that keeps the visible size. Tick then eases that Scale to
    /// the new target.
    /// </summary>
    public bool InGameCamera
    {
        get { return rootObject.InGameCamera; }
        set
        {
            if (value)
            {
                rootObject.Collider.Position = moveTarget = gameCamera.PositionFromGuiCamera(this.transform.position);
                Scale = guiScale * gameCamera.ZoomLevel;
            }
            else
            {
                rootObject.Collider.Position = moveTarget = gameCamera.PositionToGuiCamera(this.transform.position);
                Scale = 1f / gameCamera.ZoomLevel;
            }
            UpdateViewLayer();
            UpdateTargetScale();
        }
    }

    public bool IsMoving()
    {
        return isMovedByUser || isMovingIntoPosition;
    }

    public void SetScale(float scale)
    {
        // Outside the world the requested scale is multiplied by guiScale. Scale and targetScale
        // are set equal, so Tick does no easing.
        Scale = targetScale = scale * (InGameCamera ? 1f : guiScale);
        transform.localScale = Vector3.one * Scale;
    }

    public void UpdateToPositionBasedOnScale(Vector2 newPosition)
    {
        Vector2 center = rootObject.Collider.Bounds.center;
        // Scales the position about the collider bounds centre. With centre (2,2), newPosition
        // (4,2) and Scale 0.5, the result is (3,2).
        Vector2 scaled = center + (newPosition - center) * Scale;
        Vector3 position = Vec3.New(scaled, 0f);
        // Sets depth: MovingZ puts a held item in front, background objects sit at 2 behind,
        // and other world objects sit at -0.4.
        if (IsMoving())
        {
            position.z = MovingZ;
        }
        else if (!InGameCamera)
        {
            position.z = rootObject.GuiZPos;
        }
        else
        {
            position.z = ((!rootObject.Blueprint.BackgroundObject) ? -0.4f : 2f);
        }
        transform.position = position + offset * Scale;
    }

    void UpdateViewLayer()
    {
        // Runs over the whole child hierarchy, so every child ends up on the same UI or Default
        // layer.
        RecursiveGameObjectDelegate aDelegate = delegate (GameObject obj)
        {
            obj.layer = ((!InGameCamera) ? LayerMask.NameToLayer("UI") : LayerMask.NameToLayer("Default"));
        };
        RecursiveAdditions.PerformActionRecursively(gameObject, aDelegate);
    }

    void UpdateTargetScale()
    {
        targetScale = ((!InGameCamera) ? guiScale : 1f);
    }

    public override void Init()
    {
        InitSubComponent(ref Input);
    }

    public override void Setup()
    {
        gameCamera = GameCamera.Instance;
    }

    public override void LateSetup()
    {
    }

    public void StartMoveing()
    {
        if (Locked)
        {
            return;
        }
        // Camera pushing stays off until the pointer leaves the auto-pan margin; Tick turns it
        // back on.
        CanPushCamera = false;
        isMovedByUser = true;
        StopAllCoroutines();
        transform.localScale = targetScale * Vector3.one;
        Jellies.Audio.PlayEffect(JelliesAudioHubGame.Instance.PickUpItemFromInventory);
        if (InGameCamera)
        {
            // Takes the object out of the realm while it is held. MoveToTargetAnimation adds it
            // back after a release in the world.
            Jellies.CurrentWorld.CurrentRealm.DeleteObject(rootObject, false, false, false);
        }
        if (!rootObject.DraggedFromGui)
        {
            OnRemovedFromWorld();
        }
    }

    Vector3 ConstrainPositionToWorld(Vector3 pos)
    {
        Vector2 size = rootObject.Blueprint.Size;
        Rect rect = new Rect(Vec2.New(pos), size);
        // Subtracting the overflow reported by the collision system shifts the rect back inside
        // the world, so an edge drop lands fully in bounds.
        return pos - Jellies.CollisionSystem.DistanceOutsideWorldBounds(rect);
    }

    public bool PanOverToolbar(PanGesture pan)
    {
        Vector3 guiPosition = Jellies.GuiManager.Camera.ScreenToWorldPoint(pan.PullRawPanPositions());
        return Jellies.GuiManager.IsPositionInGui(guiPosition);
    }

    public override void Tick()
    {
        if (isMovedByUser)
        {
            if (Input.Pan != null)
            {
                // The drag ends when there is no pan or the pan is released or cancelled.
                // Otherwise the target is recomputed every frame.
                if (Input.Pan.PullReleased() || Input.Pan.PullCancel())
                {
                    EndMove();
                }
                else
                {
                    // Sets rootObject's flag directly and skips the InGameCamera setter's
                    // conversion.
                    rootObject.InGameCamera = !PanOverToolbar(Input.Pan);
                    if (!CanPushCamera && InGameCamera && !GameCamera.Instance.IsWithinAutoPanAreaWithMargin(Input.Pan.PullPanPositions()))
                    {
                        CanPushCamera = true;
                    }
                    if (!InGameCamera)
                    {
                        Vector2 guiPosition = Vec2.New(Jellies.GuiManager.Camera.ScreenToWorldPoint(Input.Pan.PullRawPanPositions()));
                        // Over the GUI, the target follows the raw pointer in GUI-camera space,
                        // minus the local bounds centre and the grab offset, so the object stays
                        // where it was grabbed.
                        moveTarget = guiPosition - Vec2.New(rootObject.Collider.LocalBounds.center) - Input.PanOffset;
                        moveToGridPos = moveTarget;
                    }
                    else
                    {
                        Vector3 pos = Input.Pan.PullPanPositions();
                        // In the world, the pointer is snapped to the grid and kept inside the
                        // world bounds.
                        moveToGridPos = ConstrainPositionToWorld(GridUtils.PositionToGridPosition(pos));
                        moveTarget = moveToGridPos;
                    }
                    if (InGameCamera && CanPushCamera)
                    {
                        GameCamera.Instance.PushFor(Input.Pan.PullPanPositions());
                    }
                    moveTarget.z = MovingZ;
                    // Easing at deltaTime*10 instead of snapping makes the held object trail the
                    // finger.
                    rootObject.Collider.Position = Vector3.Lerp(rootObject.Collider.Position, moveTarget, Time.deltaTime * 10f);
                }
            }
            else
            {
                EndMove();
            }
        }
        // Scale easing pauses while AnimateScale controls localScale and stops within 0.001 of the
        // target. The position is refitted only when the object is not moving.
        if (!isAnimatingScale && Mathf.Abs(Scale - targetScale) > 0.001f)
        {
            Scale = Mathf.Lerp(Scale, targetScale, Time.deltaTime * 5f);
            transform.localScale = Vector3.one * Scale;
            if (!IsMoving() && rootObject != null)
            {
                UpdateToPositionBasedOnScale(rootObject.Collider.Position);
            }
        }
    }

    void EndMove()
    {
        if (OnRelease != null)
        {
            OnRelease(this);
        }
        isMovedByUser = false;
        Input.ReleasePan();
        // A release over the GUI keeps OnRelease set and skips the settle animation.
        if (InGameCamera)
        {
            OnRelease = null;
            OnReleasedInWorld();
            StartCoroutine(MoveToTargetAnimation());
            Jellies.Audio.PlayEffect(JelliesAudioHubGame.Instance.PlaceObject);
        }
    }

    IEnumerator MoveToTargetAnimation()
    {
        isMovingIntoPosition = true;
        Scale = 1f;
        transform.localScale = Vector3.one;
        Vector2 start = rootObject.Collider.Position;
        float magnitude = (start - Vec2.New(moveTarget)).magnitude;
        // The duration grows by 0.05 seconds per unit of distance: a 4-unit gap settles in 0.2
        // seconds, and a zero gap skips the loop.
        float length = magnitude * 0.05f;
        float time = 0f;
        while (time < length)
        {
            rootObject.Collider.Position = Vector3.Lerp(start, moveTarget, time / length);
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
        }
        isMovingIntoPosition = false;
        rootObject.Collider.Position = moveTarget;
        // DraggedFromGui is cleared before AddObject, but its previous value is passed along.
        bool draggedFromGui = rootObject.DraggedFromGui;
        rootObject.DraggedFromGui = false;
        Jellies.CurrentWorld.CurrentRealm.AddObject(rootObject, false, false, draggedFromGui);
        yield break;
    }

    public virtual void SetRootObject(JObject newRootObject)
    {
        rootObject = newRootObject;
        // guiScale fits the larger side to 0.6 and adds 0.075 per unit of difference between the
        // sides. A 2x1 object gets 0.3 + 0.075 = 0.375, and a 1x1 object gets 0.6.
        guiScale = GuiScaleFactor / ((rootObject.Size.y <= rootObject.Size.x) ? rootObject.Size.x : rootObject.Size.y);
        guiScale += GuiScaleFactor * Mathf.Abs(rootObject.Size.y - rootObject.Size.x) * 0.125f;
        UpdateViewLayer();
        UpdateTargetScale();
        Scale = targetScale;
        transform.localScale = Vector3.one * Scale;
        rootObject.Collider.Position = JObject.GridPositionToViewPosition(rootObject, rootObject.GridPosition);
        // Restores the visuals of an object already in the toggled-on state. Looping particles
        // play only on devices that are at least semi-high-end.
        if (newRootObject.State.ToggleOn)
        {
            if (TriggerParticles != null && TriggerParticles.loop && Jellies.DevicePerformance.IsAtleastSemiHighEnd())
            {
                TriggerParticles.Play(true);
            }
            if (TriggerAnimator != null)
            {
                TriggerAnimator.SetTrigger(TriggerCondition);
            }
        }
    }

    public void DeleteObject()
    {
        StopAllCoroutines();
        // Differs from HandleExplosion only in the flags passed to the realm; both then run the
        // OnDeleteObject hook.
        Jellies.CurrentWorld.CurrentRealm.DeleteObject(rootObject, true, true, true);
        OnDeleteObject();
    }

    public virtual void OnTap()
    {
        StopAllCoroutines();
        StartCoroutine(PrepareDeleteAnimation(Jellies.JObjects.PrepareDeleteLenght));
        if (TriggerOnTap)
        {
            Trigger();
        }
    }

    public virtual void OnDeleteObject()
    {
    }

    public virtual void OnUserCreated()
    {
    }

    public virtual void OnReleasedInWorld()
    {
    }

    public virtual void OnRemovedFromWorld()
    {
    }

    public virtual void OnLoadInWorld()
    {
    }

    public virtual void OnCreateInWorld()
    {
    }

    /// <summary>
    /// Hides MonoBehaviour's method, so only calls made through this type reach it. It restores the
    /// position saved by an interrupted AnimateScale before stopping the coroutines.
    /// </summary>
    new public void StopAllCoroutines()
    {
        if (isAnimatingScale)
        {
            transform.position = orgPos;
            isAnimatingScale = false;
        }
        base.StopAllCoroutines();
    }

    public void AnimateTapCreate()
    {
        // Uses the local override, so an interrupted scale animation gets its position restored.
        StopAllCoroutines();
        StartCoroutine(AnimateScale(Jellies.JObjects.TapCreateCurve, Jellies.JObjects.TapCreateLength, 0.2f, 1f));
    }

    protected IEnumerator AnimateScale(AnimationCurve curve, float duration, float startScale, float targetScale)
    {
        isAnimatingScale = true;
        float time = 0f;
        this.orgPos = transform.position;
        // Pulling the position toward rootObject.Center by (1 - scale) keeps the centre in place.
        // At scale 0.8 the view moves 20% of the way toward it.
        Vector3 startPos = orgPos - (orgPos - rootObject.Center) * (1f - startScale);
        Vector3 offsetPos = orgPos - (orgPos - rootObject.Center) * (1f - targetScale);
        while (time < duration)
        {
            float p = curve.Evaluate(time / duration);
            // LerpUnclamped lets curve values outside 0 to 1 overshoot. Z starts at startScale and
            // ends at 1.
            transform.localScale = Vector3.LerpUnclamped(Vector3.one * startScale, new Vector3(targetScale, targetScale, 1f), p);
            transform.position = Vector3.LerpUnclamped(startPos, offsetPos, p);
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // Always ends at unit scale and the saved position, whatever targetScale was, so the
        // effect is transient.
        transform.localScale = Vector3.one;
        transform.position = orgPos;
        isAnimatingScale = false;
    }

    protected IEnumerator PrepareDeleteAnimation(float duration)
    {
        // Squashes the object from full size toward 0.8 along PrepareDeleteCurve, then snaps back
        // to full size.
        return AnimateScale(Jellies.JObjects.PrepareDeleteCurve, duration, 1f, 0.8f);
    }

    public virtual void HandleExplosion()
    {
        StopAllCoroutines();
        Jellies.CurrentWorld.CurrentRealm.DeleteObject(rootObject, false, false, true);
        OnDeleteObject();
    }

    public virtual void BounceTrigger()
    {
    }

    public virtual void MagicTrigger()
    {
        if (TriggerOnMagic)
        {
            StopAllCoroutines();
            StartCoroutine(PrepareDeleteAnimation(Jellies.JObjects.PrepareDeleteLenght));
            Trigger();
        }
    }

    public void FireMagicEffect()
    {
        Jellies.Particles.FireEffect(ref Jellies.Particles.MagicJelly, rootObject.Center);
    }
    public void TriggerSoundEffect(int effectIndex)
    {
        // An out-of-range index is ignored instead of throwing.
        if (effectIndex < 0 || effectIndex >= SoundEffects.Length)
            return;
        Jellies.Audio.PlayEffect(SoundEffects[effectIndex]);
    }

    public void TriggerParticleEffect(int effectIndex)
    {
        if (effectIndex < 0 || effectIndex >= ParticleEffects.Length)
            return;
        ParticleEffects[effectIndex].Play(true);
    }

    private void Trigger()
    {
        Jellies.Audio.PlayEffect(TriggerSound);
        // A second toggle within 0.05 seconds is skipped, so two triggers in the same frame toggle
        // once.
        if (Toggle && Time.time - lastToggleTime > TOGGLE_DELAY)
        {
            lastToggleTime = Time.time;
            Jellies.CurrentWorld.CurrentRealm.ToggleObject(rootObject);
        }
        if (TriggerAnimator != null)
        {
            TriggerAnimator.SetTrigger(TriggerCondition);
        }
        if (TriggerParticles != null)
        {
            // Looping particles follow the toggle state just updated. One-shot particles play on
            // every trigger.
            if (TriggerParticles.loop)
            {
                if (rootObject.State.ToggleOn)
                {
                    if (Jellies.DevicePerformance.IsAtleastSemiHighEnd())
                    {
                        TriggerParticles.Play(true);
                    }
                }
                else
                {
                    TriggerParticles.Stop(true);
                }
            }
            else
            {
                TriggerParticles.Play(true);
            }
        }
    }
}
