/*
 * Makes a bed squash and drop briefly when bounced. BounceTrigger stamps the start time. Each Tick
 * then samples BounceAnimCurve across the 0.1-second window to lower BounceObject and flatten the
 * object, until IsStillBouncing clears the flag.
 */
using UnityEngine;

public class BedObject : JObjectView
{
    private const float BOUNCE_DURATION = 0.1f;

    public Transform BounceObject;
    public AnimationCurve BounceAnimCurve;

    private float bounceTime;
    private bool isBouncing;
    private Vector3 bounceObjectOrgPos;

    public override void Setup()
    {
        base.Setup();
        bounceObjectOrgPos = BounceObject.transform.localPosition;
    }

    public override void BounceTrigger()
    {
        base.BounceTrigger();
        Anim();
    }

    void Anim()
    {
        bounceTime = Time.time;
        isBouncing = true;
    }

    bool IsStillBouncing()
    {
        return isBouncing && Time.time - bounceTime < BOUNCE_DURATION;
    }

    public override void Tick()
    {
        base.Tick();
        if (isBouncing)
        {
            // p runs from 0 to 1 across the window. A curve value of 0.4 lowers BounceObject by
            // 0.4 and sets the Y scale to 0.7.
            float p = Mathf.Clamp01((Time.time - bounceTime) / BOUNCE_DURATION);
            BounceObject.transform.localPosition = new Vector3(
                bounceObjectOrgPos.x,
                bounceObjectOrgPos.y - BounceAnimCurve.Evaluate(p),
                bounceObjectOrgPos.z);
            transform.localScale = new Vector3(1f, 1f - BounceAnimCurve.Evaluate(p) * .75f, 1f);
        }
        isBouncing = IsStillBouncing();
    }
}
