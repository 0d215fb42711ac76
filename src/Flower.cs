using UnityEngine;
using UnityEngine.Audio;

public class Flower : MonoBehaviour
{
    [SerializeField] private Animator anim;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The kill is triggered before the eat animation, and nothing stops it from repeating.
        if (collision.tag == "PlayerBody")
        {
            PlayerMovement.instance.Tuer();
            anim.SetTrigger("Trigger_mange");
        }
    }
}
