/*
 * On a tap or magic trigger, sets the clock hands to the device's local time and shakes the clock
 * for about a second. Tick eases animationSpeed toward 1 inside that window and back toward 0
 * after it. That speed scales a random tilt and vertical jitter, so the shake fades in and out.
 */
using System;
using UnityEngine;

public class ClockObject : JObjectView
{
    public Transform Clock;
    public Transform HoursArm;
    public Transform MinutesArm;

    private float animationEndTime;
    private float animationSpeed;

    Vector3 ClockOriginalPosition;

    public override void Setup()
    {
        base.Setup();
        ClockOriginalPosition = Clock.transform.localPosition;
    }
    public override void OnTap()
    {
        base.OnTap();
        if (TriggerOnTap)
        {
            UpdateAngles();
            Anim();
        }
    }

    public override void MagicTrigger()
    {
        base.MagicTrigger();
        if (TriggerOnMagic)
        {
            UpdateAngles();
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
        // With deltaTime*10 as the blend factor, about a sixth of the remaining gap closes each
        // frame at 60 fps.
        animationSpeed = Mathf.Lerp(animationSpeed, animating ? 1f : 0f, Time.deltaTime * 10f);
        Clock.transform.localRotation = Quaternion.Euler(0f, 0f, 0 + UnityEngine.Random.Range(-5f, 5f) * animationSpeed);
        float posOffset = UnityEngine.Random.Range(-0.025f, 0.05f) * animationSpeed;
        Clock.transform.localPosition = new Vector3(0, ClockOriginalPosition.y + posOffset, 0);
    }

    public void UpdateAngles()
    {
        DateTime now = DateTime.Now;
        // n is seconds since midnight. At 15:30:00, n is 55800, hour 15.5 becomes 3.5 (105
        // degrees), and minute is 30 (180 degrees).
        float n = now.Minute * 60 + now.Hour * 60 * 60 + now.Second;
        float hour = n / 3600f;
        float minute = Mathf.Floor((n / 60f) % 60f);
        if (hour > 12)
        {
            hour -= 12;
        }
        float hourAngle = (hour / 12f) * 360f;
        float minuteAngle = (minute / 60f) * 360f;

        Vector3 hourAngles = HoursArm.eulerAngles;
        Vector3 minuteAngles = MinutesArm.eulerAngles;

        HoursArm.eulerAngles = new Vector3(hourAngles.x, hourAngles.y, hourAngle);
        MinutesArm.eulerAngles = new Vector3(minuteAngles.x, minuteAngles.y, minuteAngle);
    }
}
