/*
 * Turns touch drags on a GUI scroll ball into camera pans and spins the ball mesh to match. Setup
 * builds a touch receiver hit-tested against the ball's bounding sphere and a pending pan. Tick
 * promotes a pressed pan into pans, converts its frame movement to world units for the camera,
 * prunes released pans, then decays and applies rotationSpeed. WorldInputSteered skips touch
 * handling.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiScrollBall : MasterBehaviour {
	[HideInInspector] public HideLerp HideLerp;

	public Transform ballTransform;

	public GameObject inactiveOutline;
	public GameObject activeOutline;

	[HideInInspector] public Rect bounds;

	Sphere sphere;

	TouchReceiver receiver;

	PanGesture pendingPan;
	List<PanGesture> pans = new List<PanGesture>();

	GameCamera gameCamera;

	public float scrollMultiplier = 3;
    public float downScrollMultiplier = 1;
	public float MaxScale = 2;

	Vector2 targetRotationSpeed;
	Vector2 rotationSpeed;

	SASource moveSoundSource;
	SASource brakeSoundSource;

	bool lastMoveWasManual;

	/// <summary>
	/// Built once, while bounds still has zero size: a 1.2 by 1.2 rect centred on the ball's total
	/// bounds.
	/// </summary>
	public Rect GetHitBounds() {
		if(bounds.size == Vector2.zero) {
			Bounds totalBounds = RecursiveAdditions.TotalBounds(ballTransform.gameObject);
			bounds = new Rect(totalBounds.min, new Vector2(1.2f, 1.2f));
			bounds.center = totalBounds.center;
		}

		return bounds;
	}

	public Vector3 LocalPosition {
		get {
			return transform.localPosition;
		}
		set {
			transform.localPosition = value;
		}
	}

	public float Scale {
		set {
			// With MaxScale 2, a value of 3 gives a uniform scale of 2.
			transform.localScale = Vector3.one * Mathf.Clamp(value, 0, MaxScale);
		}
	}

	public bool WorldInputSteered {get; set;}

	/// <summary>
	/// Only true has an effect, releasing every held pan.
	/// </summary>
	public bool Active {
		set {
			if(value) {
				ReleaseAllTouches();
			}
		}
	}

	public bool Highlighted {
		set {
			inactiveOutline.SetActive(!value);
			activeOutline.SetActive(value);
		}
	}

	public override void Init() {
		this.InitSubComponent(ref HideLerp);
	}

	public override void Setup () {
		gameCamera = GameCamera.Instance;

		sphere = Sphere.BoundingSphereForGameObject(gameObject);

		receiver = new TouchReceiver(TouchPriority.GUI, touch => {
			return gameObject.activeInHierarchy && touch.HitTest(sphere.TS((Vector2)transform.position, transform.localScale.x), Jellies.GuiManager.Camera);
		}, true);

		pendingPan = CreatePanGesture();
	}

	PanGesture CreatePanGesture() {
		return new PanGesture(receiver, touch => {
			return gameCamera.ScreenCordAsWorld(touch.Position);
		}, null);
	}

    /// <summary>
    /// Weight is 0.9 when world-steered, else 0.5: from (0,0) with diff (1,0) this gives (0.9,0) or
    /// (0.5,0).
    /// </summary>
    public void UpdateRotationSpeedWithWorldDiff(Vector2 diff) {
		rotationSpeed = Vector2.Lerp(rotationSpeed, diff, WorldInputSteered ? 0.9f : 0.5f);
    }

	public void ReleaseAllTouches() {
		// The i-- keeps the index on the refilled slot, so every pan is released and removed.
		for(int i = 0; i < pans.Count; i++) {
			pans[i].Release();
			pans.RemoveAt(i--);
		}
	}

	bool HasActivePan() {
		return pans.Count > 0;
	}

	PanGesture GetActivePan() {
		return pans[pans.Count - 1];
	}

	public bool IsInUse() {
		return !WorldInputSteered && HasActivePan();
	}

	public override void Tick () {
        if(!WorldInputSteered) {
            // The pressed gesture joins pans and a fresh one replaces it, so another touch can
            // start a further pan.
            if(pendingPan.PullPressed()) {
                pans.Add(pendingPan);
                pendingPan = CreatePanGesture();
				GameCamera.Instance.StopFollowing();
            }

            if(HasActivePan() && GetActivePan().PullIsPanning()) {
				PanGesture activePan = GetActivePan();

				lastMoveWasManual = true;

			Vector2 rawPanPosition = activePan.PullRawPanPositions ();
			Vector2 worldPanPosition = gameCamera.ScreenCordAsWorld (rawPanPosition);
			Vector2 previousRawPosition = activePan.PullRawPreviousPanPosition ();
			Vector2 previousWorldPosition = gameCamera.ScreenCordAsWorld (previousRawPosition);

            Vector2 diff = worldPanPosition - previousWorldPosition;
                
                // The down-scroll factor applies only to downward moves while the ball already
                // spins; scrollMultiplier then applies to every move.
                if( rotationSpeed.sqrMagnitude > 0.0001f ) {
                    moveSoundSource = Jellies.Audio.PlayLoop(JelliesAudioHubGame.Instance.MoveScrollBall, moveSoundSource);

                    if(diff.y < 0) {
                        diff *= downScrollMultiplier;
                    }
                }

                diff *= scrollMultiplier;
				gameCamera.PanByAmount(diff, 0.2f);

            }
        }

        if(!WorldInputSteered) {
            if(!HasActivePan() || !GetActivePan().PullIsPanning()) {
				targetRotationSpeed = Vector2.zero;
				rotationSpeed = Vector2.Lerp(rotationSpeed, targetRotationSpeed, Time.deltaTime * 2);

				// The brake loop replays only while a manual drag still coasts; below the
				// threshold the flag clears.
				if(lastMoveWasManual && rotationSpeed.sqrMagnitude > 0.0001f) {
					brakeSoundSource = Jellies.Audio.PlayLoop(JelliesAudioHubGame.Instance.BrakeScrollBall, brakeSoundSource);	
				} else {
					lastMoveWasManual = false;
				}
            }
        }

		for(int i = 0; i < pans.Count; i++) {
			if(pans[i].PullReleased() || pans[i].PullCancel()) {
				pans.RemoveAt(i--);
			}
		}

		Highlighted = !WorldInputSteered && HasActivePan();

		// Speed is scaled by 20 and divided by zoom level, so the same speed spins the ball slower
		// when zoom level is higher.
		if(rotationSpeed.sqrMagnitude > 0.00005f) {
        	ballTransform.Rotate(Vector3.right, Mathf.Rad2Deg * rotationSpeed.y * Time.smoothDeltaTime * 20f / gameCamera.ZoomLevel, Space.World);
        	ballTransform.Rotate(Vector3.down, Mathf.Rad2Deg * rotationSpeed.x * Time.smoothDeltaTime * 20f / gameCamera.ZoomLevel, Space.World);
		}
	}
}
