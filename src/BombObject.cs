/*
 * Makes an object shake for a fuse time, then delete itself and explode what lies around it. Taps,
 * magic and incoming explosions all go through Expolde, each with its own fuse length. The
 * exploding flag is set as soon as the fuse coroutine starts, so later calls do nothing and a bomb
 * fires once.
 */
using System;
using System.Collections;
using UnityEngine;

public class BombObject : JObjectView
{
    private bool exploding;
    public ParticleSystem fuse;
    public SALoop fuseSound;
    private SASource fuseSoundSource;
    BombVictimCollector bombVictimCollector = new BombVictimCollector();

    public override void OnTap()
    {
        if (TriggerOnTap)
        {
            Expolde(2f);
        }
    }
    private void Expolde(float duration)
    {
        if (exploding)
            return;

        StopAllCoroutines();
        StartCoroutine(PrepareDeleteAnimation(0.3f));
        StartCoroutine(ExpoldeCo(duration));
    }

    private IEnumerator ExpoldeCo(float duration)
    {
        // Locked blocks StartMoveing, so the bomb can't be dragged while its fuse burns.
        Locked = true;
        exploding = true;
        if (fuse != null)
        {
            fuse.Play();
        }
        float time = 0;
        Vector3 orgPos = transform.position;

        while (time < duration)
        {
            fuseSoundSource = Jellies.Audio.PlayLoop(fuseSound, fuseSoundSource);
            
            // Each shake offset is measured from the saved start position, up to 0.05 on X and Y,
            // so offsets never pile up.
            transform.position = orgPos + new Vector3(rand(), rand(), 0);
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        Jellies.Instance.particles.FireEffect(ref Jellies.Instance.particles.BombExplotion, rootObject.Center + new Vector3(0f, 0f, -2f));
        base.HandleExplosion();
        Jellies.Audio.PlayEffect(TriggerSound);
        // The blast area is the object's own bounds widened with Expand(1f). The collector gathers
        // objects and jellies overlapping it and explodes them together.
        Rect explosionArea = new Rect(rootObject.Center - rootObject.Size / 2f, rootObject.Size);
        explosionArea = explosionArea.Expand(1f);
        bombVictimCollector.Reset();
        Jellies.CurrentWorld.CurrentRealm.CollisionSystem.VisitCollidersWithinRect(explosionArea, CollisionLayerMask.ObjectsAndJelliesMask, bombVictimCollector);
        bombVictimCollector.Explode();
    }

    float rand()
    {
        return UnityEngine.Random.Range(-0.05f, 0.05f);
    }

    /// <summary>
    /// Another bomb's blast arrives here and gives this bomb a shorter 0.5-second fuse, which
    /// chains the explosions.
    /// </summary>
    public override void HandleExplosion()
    {
        Expolde(0.5f);
    }

    public override void MagicTrigger()
    {
        if (TriggerOnMagic)
        {
            Expolde(0.75f);
            FireMagicEffect();
        }
    }
}
