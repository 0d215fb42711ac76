/*
 * Holds one shared registry of tongue enemies, split into groups 0 and 1. Each EnemyLangue adds
 * itself in its own Awake, and the Desactive methods put a whole group, or both groups, to sleep.
 * A second instance only logs a warning and leaves the first in place.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyLangues : MonoBehaviour
{
    public static EnemyLangues instance;

    public List<EnemyLangue> ListeLangueGroup0 = new List<EnemyLangue>();
    public List<EnemyLangue> ListeLangueGroup1 = new List<EnemyLangue>();

    private void Awake()
    {
        if (instance != null)
        {
            Debug.LogWarning("More than one instance of EnemyLangues found !");
            return;
        }
        instance = this;
    }

    public void DesactiveGroup0()
    {
        foreach (EnemyLangue _langue in ListeLangueGroup0)
        {
            _langue.DeactivateLangue();
        }
    }

    public void DesactiveGroup1()
    {
        foreach (EnemyLangue _langue in ListeLangueGroup1)
        {
            _langue.DeactivateLangue();
        }
    }

    public void DesactiveGroupAll()
    {
        DesactiveGroup0();
        DesactiveGroup1();
    }
}
