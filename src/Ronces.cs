/*
 * Kills the player when a collider tagged PlayerBody enters this trigger.
 */
using UnityEngine;

public class Ronces : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "PlayerBody")
        {
            PlayerMovement.instance.Tuer();
        }
    }
}
