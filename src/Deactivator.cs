/*
 * Deactivates its own GameObject once, when Unity first awakens this component.
 */
using UnityEngine;

public class Deactivator : MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(false);
    }
}
