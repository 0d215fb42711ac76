/*
 * Drives one grabbing tongue enemy. Awake reads its group, its type and its trigger radius from
 * LDtk fields, then registers the tongue in the shared EnemyLangues group lists. When the player's
 * body enters its trigger, every tongue in the same group is reset to awake and free. This one
 * then runs a 0.2 s throw coroutine toward the player and applies its movement restriction. After
 * the throw, Update keeps the line and the head sprite pinned to the player each frame until the
 * tongue is activated or deactivated again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyLangue : MonoBehaviour
{
    [SerializeField] private Animator anim;
    [SerializeField] private SpriteRenderer sr;

    /// <summary>
    /// Draws the tongue as a two-point line from this object to the player; it stays hidden until a
    /// throw starts.
    /// </summary>
    private LineRenderer lr;

    private GlobalParameters.TypeLangue typeLangue;
    private int numGroup;

    private bool isAwake;
    public bool isAttachedToPlayer;

    private bool isDeactivated;

    private Vector2 targetPosition;

    private bool hasFinishedToAnimateLangue;

    /// <summary>
    /// World position of the head sprite, captured in Awake; activation and deactivation snap the
    /// head back here after it has been following the player.
    /// </summary>
    private Vector2 baseSRPosition;

    private void Awake()
    {
        // The group must be 0 or 1, because any other value throws in the switch below; it decides
        // which list, and so which Desactive call, reaches this tongue.
        numGroup = GetComponent<LDtkUnity.LDtkFields>().GetInt("LangueGroup");
        typeLangue = GetComponent<LDtkUnity.LDtkFields>().GetEnum<GlobalParameters.TypeLangue>("EnumTypeLangue");

        GetComponent<CircleCollider2D>().radius = GetComponent<LDtkUnity.LDtkFields>().GetInt("radius");

        lr = GetComponent<LineRenderer>();
        lr.enabled = false;
        lr.positionCount = 2;

        baseSRPosition = sr.gameObject.transform.position;

        if (typeLangue == GlobalParameters.TypeLangue.Nothing)
        {
            // belle accroche mais.. il s'emboîte pas!
            isDeactivated = true;
        }

        // Registration reads EnemyLangues.instance with no null check, so that object's Awake must
        // already have run.
        switch (numGroup)
        {
            case 0:
                EnemyLangues.instance.ListeLangueGroup0.Add(this);
                break;
            case 1:
                EnemyLangues.instance.ListeLangueGroup1.Add(this);
                break;
            default:
                throw new Exception("_numGroup inconnu!");
        }
    }

    private void Update()
    {
        // Runs only after the throw coroutine has finished; during the throw the coroutine writes
        // the line positions itself.
        if (hasFinishedToAnimateLangue)
        {
            sr.gameObject.transform.position = PlayerMovement.instance.wormHeadPosition.position;

            Vector3 _startPoint = gameObject.transform.position;
            Vector3 _targetPoint = PlayerMovement.instance.transform.position;
            lr.SetPosition(0, _startPoint);
            lr.SetPosition(1, _targetPoint);
        }
    }

    public void LancerAnimReveil()
    {
        // The guard stops a repeated wake request from setting the trigger again while the tongue
        // is already awake; sleep has no such guard.
        if (!isAwake)
        {
            anim.SetTrigger("Trigger_GoWaking");
            isAwake = true;
        }
    }

    public void LancerAnimSleep()
    {
        anim.SetTrigger("Trigger_GoSleep");
        isAwake = false;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // A tongue of type Nothing that was put to sleep stays inert here until ActivateLangue
        // clears isDeactivated.
        if (collision.tag == "PlayerBody" && !isDeactivated)
        {
            // forcer le désactivement complet des autres langues du groupe
            DetacheAndActivateAll();
            // pour la nouvelle langue, on l'active!
            AttachToPlayer();
        }
    }

    /// <summary>
    /// Resets every tongue in this tongue's group, this one included, through ActivateLangue. It
    /// must run before AttachToPlayer, because ActivateLangue stops the throw and clears the
    /// attached state that the throw sets.
    /// </summary>
    private void DetacheAndActivateAll()
    {
        switch (numGroup)
        {
            case 0:
                foreach (EnemyLangue _langue in EnemyLangues.instance.ListeLangueGroup0)
                {
                    DetacheToPlayer(_langue);
                }
                break;
            case 1:
                foreach (EnemyLangue _langue in EnemyLangues.instance.ListeLangueGroup1)
                {
                    DetacheToPlayer(_langue);
                }
                break;
            default:
                break;
        }
    }

    private void AttachToPlayer()
    {
        // Stopping first restarts a throw already in progress instead of running two copies at
        // once.
        StopCoroutine("LangueLancer");
        StartCoroutine("LangueLancer");

        // prendre en compte le changement de mindcontrol
        switch (typeLangue)
        {
            case GlobalParameters.TypeLangue.PreventRight:
                PlayerMovement.instance.AppliquerPreventMoveRight();
                break;
            case GlobalParameters.TypeLangue.PreventLeft:
                PlayerMovement.instance.AppliquerPreventMoveLeft();
                break;
            case GlobalParameters.TypeLangue.ForceRight:
                PlayerMovement.instance.AppliquerMoveRightAuto();
                break;
            case GlobalParameters.TypeLangue.ForceLeft:
                PlayerMovement.instance.AppliquerMoveLeftAuto();
                break;
            case GlobalParameters.TypeLangue.Nothing:
                break;
            default:
                break;
        }

        PlayerMovement.instance.PlayGrabAudio();
    }

    public void ActivateLangue()
    {
        LancerAnimReveil();
        isDeactivated = false;
        isAttachedToPlayer = false;
        lr.enabled = false;
        // Un lancer en cours s'arrête, sinon sa fin rattacherait la tête au joueur.
        StopCoroutine("LangueLancer");
        sr.enabled = true;
        sr.gameObject.transform.position = baseSRPosition;
        hasFinishedToAnimateLangue = false;
    }

    public void DeactivateLangue()
    {
        LancerAnimSleep();
        isAttachedToPlayer = false;
        lr.enabled = false;
        // Un lancer en cours s'arrête, sinon sa fin rattacherait la tête au joueur.
        StopCoroutine("LangueLancer");
        sr.enabled = true;
        sr.gameObject.transform.position = baseSRPosition;
        hasFinishedToAnimateLangue = false;

        if (typeLangue == GlobalParameters.TypeLangue.Nothing)
        {
            // belle accroche mais.. il s'emboîte pas!
            isDeactivated = true;
        }
    }

    /// <summary>
    /// Acts on the given tongue, not on this one; the caller passes each group member in turn.
    /// </summary>
    public void DetacheToPlayer(EnemyLangue _langue)
    {
        _langue.ActivateLangue();
    }

    private IEnumerator LangueLancer()
    {
        isAttachedToPlayer = true;
        lr.enabled = true;

        targetPosition = transform.position;

        // _step grows by deltaTime / 0.2 each frame, so the throw lasts about 0.2 s; at 60 fps
        // each frame adds about 0.083, and the loop ends after roughly 12 frames.
        var _timeToReachTarget = 0.2f;
        var _step = 0f;

        Vector3 _startPoint = gameObject.transform.position;

        hasFinishedToAnimateLangue = false;
        // The head sprite is hidden while the line extends and reappears at the worm head when the
        // throw ends.
        sr.enabled = false;
        while (_step < 1f)
        {
            // on incrémente le step, autrement, tout sera instantanné!
            _step += Time.deltaTime / _timeToReachTarget;

            // Interpolates toward the player's current position, so a player who moves is still
            // reached; Vector2.Lerp clamps t, so a final step above 1 lands exactly on the player.
            targetPosition = Vector2.Lerp(transform.position, PlayerMovement.instance.transform.position, _step);

            lr.SetPosition(0, _startPoint);
            lr.SetPosition(1, targetPosition);

            // on attend (comme le Update) à la prochaine frame
            yield return null;
        }

        // From here on, Update takes over the per-frame tracking of the line and the head.
        hasFinishedToAnimateLangue = true;
        sr.enabled = true;
        sr.gameObject.transform.position = PlayerMovement.instance.wormHeadPosition.position;
    }
}
