/*
 * Snaps this object to the position of textMCTransf every frame.
 */
using UnityEngine;

public class TextMCFollow : MonoBehaviour
{
    [SerializeField] private Transform textMCTransf;

    void Update()
    {
        gameObject.transform.position = textMCTransf.position;
    }
}
