using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LedgeGrabBehaviour : MonoBehaviour
{
    [SerializeField] private BoxCollider2D emptyTileCol2D;
    [SerializeField] private BoxCollider2D fullTileCol2D;
    [SerializeField] private Transform tilePicker;
    [SerializeField] private LayerMask groundMask;

    private PlayerMovement playerMovement;

    private bool canGrabLedge = true;

    private void Awake()
    {
        playerMovement = GetComponent<PlayerMovement>();
    }

    private void FixedUpdate()
    {
        // Only grabs while falling, free and allowed, with the inner box against ground and the
        // outer box in open air, which means a ledge corner.
        if (playerMovement.IsGrounded == false && // si joueur n'est PAS au sol
            playerMovement.Rb.velocity.y < 0f && // et le joueur tombe
            playerMovement.currentPlayerStateGlobal == PlayerMovement.PlayerStateGlobal.Normal && // et l'état actuel du joueur est en mode libre
            canGrabLedge == true && // et il a le droit d'attraper une arête
            fullTileCol2D.IsTouchingLayers(groundMask) && // et le fulltile (petite boîte centrale) est en contact contre une couche
            !emptyTileCol2D.IsTouchingLayers(groundMask)) // et le !emptytile (la boîte dans le vide) n'est PAS en contact contre une couche
        {
            // With a zero direction, the raycast only finds a collider at the picker's own point.
            RaycastHit2D hit = Physics2D.Raycast(tilePicker.position, Vector2.zero, 1f, groundMask);
            if (hit.collider == null)
            {
                return;
            }
            // Assumes the ground collider carries a Tilemap; if it does not, GetComponent gives
            // null and this line throws.
            Vector3 tilePos = hit.collider.GetComponent<UnityEngine.Tilemaps.Tilemap>().GetTileWorldPosition(tilePicker.position);
            // Facing left, the grab point moves one unit right toward the ledge's other side.
            if (playerMovement.IsFacingRight == false)
            {
                tilePos = tilePos + new Vector3(1f, 0f, 0f);
            }
            playerMovement.ChangeGrabLedge(tilePos);
        }
    }

    /// <summary>
    /// Restarting the coroutine means each new release waits a full 0.3 s before grabbing is
    /// allowed again.
    /// </summary>
    public void BeginCantGrabForDuration()
    {
        canGrabLedge = false;
        StopCoroutine("PreventRegrabSameLedgeAfterRelease");
        StartCoroutine("PreventRegrabSameLedgeAfterRelease");
    }

    private IEnumerator PreventRegrabSameLedgeAfterRelease()
    {
        yield return new WaitForSeconds(.3f);
        canGrabLedge = true;
    }
}
