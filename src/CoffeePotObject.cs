/*
 * Shakes the pot's lid for about a second after a tap or magic trigger. animationSpeed blends
 * toward 1 while Time.time is before animationEndTime and toward 0 after, and it scales a random
 * tilt and lift.
 */
using System;
using UnityEngine;

public class CoffeePotObject : JObjectView
{
    public Transform Lid;

    Vector3 LidOriginalPosition;

    private float animationEndTime;
    private float animationSpeed;

    public override void Setup()
    {
        base.Setup();
        LidOriginalPosition = Lid.transform.localPosition;
    }

    public override void OnTap()
    {
        base.OnTap();
        if (TriggerOnTap)
        {
            Anim();
        }
    }

    public override void MagicTrigger()
    {
        base.MagicTrigger();
        if (TriggerOnMagic)
        {
            Anim();
        }
    }

    void Anim()
    {
        animationEndTime = Time.time + 1f;
    }

    public override void Tick()
    {
        base.Tick();
        bool animating = Time.time < animationEndTime;
        animationSpeed = Mathf.Lerp(animationSpeed, animating ? 1f : 0f, Time.deltaTime * 10f);
        Lid.transform.localRotation = Quaternion.Euler(0f, 0f, 0 + UnityEngine.Random.Range(-5f, 5f) * animationSpeed);
        float posOffset = UnityEngine.Random.Range(-0.025f, 0.05f) * animationSpeed;
        // X and Z are written as 0. Only Y uses the value stored in LidOriginalPosition.
        Lid.transform.localPosition = new Vector3(0, LidOriginalPosition.y + posOffset, 0);
    }
}
