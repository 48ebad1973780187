/*
 * Timer for an enemy spawn effect: after delay seconds it spawns an enemy of the stored type at
 * this position unless the game is won, then after destructTime more seconds it asks
 * GameController to remove the effect. The sequence restarts on every enable, which suits pooled
 * reuse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BirthLightDestruct : MonoBehaviour
{
    private int _enemyType;
    /// <summary>
    /// Write-only. Setting it also clears genBoss, so to spawn a boss genBoss must be set after
    /// enemyType.
    /// </summary>
    public int enemyType
    {
        set
        {
            _enemyType = value;
            genBoss = false;
        }
    }
    
    public bool genBoss;
    
    public float delay = 0.8f;
    public float destructTime = 3f;
    
    void Awake()
    {
        // Above resolution level 1 the child animations keep auto-playing; at lower levels they
        // are set not to start on their own.
        if (GlobalManager.resolutionLevel > 1)
        {
            return;
        }
        
        var animations = GetComponentsInChildren<Animation>();
        
        for (int i = 0; i < animations.Length; i++)
        {
            animations[i].playAutomatically = false;
        }
    }

    void OnEnable()
    {
        StartCoroutine(Destruct());
    }
    
    IEnumerator Destruct()
    {
        yield return new WaitForSeconds(delay);
        
        if (!GameController.GetInstance().isWin)
        {
            GameController.GetInstance().SpawnEnemy(_enemyType, transform.position, genBoss);
        }
        
        yield return new WaitForSeconds(destructTime);
        
        GameController.GetInstance().RemoveBirthLight(gameObject);
    }
}
