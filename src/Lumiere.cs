/*
 * On contact with the player's body, puts group 0 tongues to sleep, then calls AnnulerMindControl.
 */
using UnityEngine;

public class Lumiere : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "PlayerBody")
        {
            EnemyLangues.instance.DesactiveGroup0();
            PlayerMovement.instance.AnnulerMindControl();
        }
    }
}
