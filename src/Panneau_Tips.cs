/*
 * Shows a sign's tip while the player's body is inside its trigger and hides it on exit. The text
 * is filled from the level's Tip field during LDtk import, and Awake throws at once if the text
 * reference is missing.
 */
using LDtkUnity;
using System;
using TMPro;
using UnityEngine;

public class Panneau_Tips : MonoBehaviour, ILDtkImportedFields
{
    [SerializeField] private TextMeshPro goText;

    private void Awake()
    {
        if (goText == null)
        {
            throw new Exception("goText introuvable!");
        }
        goText.gameObject.SetActive(false);
    }

    public void OnLDtkImportFields(LDtkFields fields)
    {
        goText.SetText(fields.GetMultiline("Tip"));
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "PlayerBody")
        {
            goText.gameObject.SetActive(true);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "PlayerBody")
        {
            goText.gameObject.SetActive(false);
        }
    }
}
