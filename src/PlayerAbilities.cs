/*
 * Keeps the player's jump and dash charges and the mind-control movement flags. Jumps hold one
 * charge that ResetJumpCount refills. A dash spends its single charge, and StartDash opens a 0.5 s
 * window in which ResetDashCount will not refill it. Each mind-control setter calls
 * ResetMindControl first, so only one restriction is active at a time, and IsMC shows or hides the
 * status text to match.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerAbilities : MonoBehaviour
{
    [Header("Abilities States")]
    [SerializeField] private bool hasDash;
    public bool CanMoveLeft;
    public bool CanMoveRight;
    public bool IsMovingAutoLeft;
    public bool IsMovingAutoRight;

    [Header("Jump")]
    [SerializeField] private int jumpCount;
    private const int SIMPLE_JUMP_QTE = 1;

    [Header("Dash")]
    [SerializeField] private AudioSource dashAudio;
    [SerializeField] private float dashDuration = .1f;
    public float DashSpeed = 40f;

    private const int MAX_DASH_QTE = 1;
    [SerializeField] private int dashCount;
    private float dashCD = .5f;

    private float dashStartTime;
    private bool canRecoverDash = true;

    private bool isMC;
    [SerializeField] private TextMeshPro textMindControl;

    /// <summary>
    /// Setting this property also shows or hides the status text, so assign the property rather
    /// than the field to keep the two in step.
    /// </summary>
    public bool IsMC
    {
        get
        {
            return isMC;
        }
        set
        {
            isMC = value;
            if (value == true)
            {
                textMindControl.gameObject.SetActive(true);
            }
            else
            {
                textMindControl.gameObject.SetActive(false);
            }
        }
    }

    private void Awake()
    {
        hasDash = true;
        CanMoveLeft = true;
        CanMoveRight = true;
        IsMovingAutoLeft = false;
        IsMovingAutoRight = false;

        textMindControl.gameObject.SetActive(false);
    }

    #region Jump availability

    public bool HasJumpAvailable()
    {
        return jumpCount > 0;
    }

    public void UseJump()
    {
        jumpCount--;
    }

    /// <summary>
    /// Sets the charges to zero rather than lowering a maximum; ResetJumpCount brings the count
    /// back to one.
    /// </summary>
    public void Reduce1MaxJump()
    {
        jumpCount = 0;
    }

    public void ResetJumpCount()
    {
        jumpCount = SIMPLE_JUMP_QTE;
    }
    #endregion

    #region Dash availability

    public bool HasDashAvailable()
    {
        return dashCount > 0;
    }

    public void UseDash()
    {
        dashCount--;
        dashAudio.Play();
    }

    /// <summary>
    /// Refills only when dashing is enabled and the DashCD window has passed; a call made during
    /// the window is lost, not deferred.
    /// </summary>
    public void ResetDashCount()
    {
        if (hasDash == true && canRecoverDash == true)
        {
            dashCount = MAX_DASH_QTE;
        }
    }

    public void StartDash()
    {
        dashStartTime = Time.time;
        StopCoroutine("DashCD");
        StartCoroutine("DashCD");
    }

    /// <summary>
    /// With dashDuration 0.1 and a start at 2.0 s, this returns true from 2.1 s on; refilling is
    /// allowed again from about 2.5 s.
    /// </summary>
    public bool DashComplete()
    {
        return Time.time >= dashDuration + dashStartTime; // dash terminé
    }

    private IEnumerator DashCD()
    {
        canRecoverDash = false;
        yield return new WaitForSeconds(dashCD);
        canRecoverDash = true;
    }

    #endregion

    #region Langues

    /// <summary>
    /// Clears every restriction and hides the status text, because IsMC = false runs through the
    /// setter.
    /// </summary>
    public void ResetMindControl()
    {
        CanMoveLeft = true;
        CanMoveRight = true;
        IsMovingAutoLeft = false;
        IsMovingAutoRight = false;
        IsMC = false;
        textMindControl.SetText("Est libre!");
    }

    public void SetPreventMoveLeft()
    {
        ResetMindControl();
        CanMoveLeft = false;
        IsMC = true;
        textMindControl.SetText("Impossible de se déplacer vers la gauche!");
    }

    public void SetPreventMoveRight()
    {
        ResetMindControl();
        CanMoveRight = false;
        IsMC = true;
        textMindControl.SetText("Impossible de se déplacer vers la droite!");
    }

    /// <summary>
    /// Besides pushing right, this also blocks leftward input; SetMoveLeftAuto mirrors it.
    /// </summary>
    public void SetMoveRightAuto()
    {
        ResetMindControl();
        CanMoveLeft = false;
        IsMovingAutoRight = true;
        IsMC = true;
        textMindControl.SetText("Se déplace tout seul à droite!");
    }

    public void SetMoveLeftAuto()
    {
        ResetMindControl();
        IsMovingAutoLeft = true;
        CanMoveRight = false;
        IsMC = true;
        textMindControl.SetText("Se déplace tout seul à gauche!");
    }

    #endregion
}
