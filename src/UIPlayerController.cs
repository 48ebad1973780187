/*
 * Drives the shop's rotating character preview: it shows one character renderer and either the
 * chosen gun or the chosen melee weapon, and plays the matching idle animation. The Equip methods
 * store a choice in GlobalManager and PlayerPrefs, while the Show methods only change what is
 * visible. The stat properties read values from the ShopSlider objects, and weapon damage adds the
 * character's damage bonus. Selection indices are positions in the inspector lists, so each list's
 * order must match the indices kept in GlobalManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPlayerController : MonoBehaviour
{
    // player's animationController
	private UIPlayerAnimationController animationController;
	
	// weapon list
	public List<UIGunWeapon> gunWeaponList;
    public List<UIMeleeWeapon> meleeWeaponList;
	
    // character list
	public List<Renderer> characterList;
	
	public float rotateSpeed;
    
	public ShopSlider gunSlider;
    public ShopSlider meleeSlider;
    public ShopSlider characterSlider;
	
    /// <summary>
    /// Cached selection indices. OnEnable and Start reload them from GlobalManager, and the Equip
    /// methods overwrite them; the Show methods never change them.
    /// </summary>
    private int sGun;
    private int sMelee;
    private int sCharacter;
	
    public string gunName
    {
        get
        {
            return gunSlider.gunName;
        }
    }
    
    public bool gunIsDouble
    {
        get
        {
            return gunSlider.gunIsDouble;
        }
    }
    
    public int gunLevel
    {
        get
        {
            return gunSlider.gunLevel;
        }
    }
    
    public int gunDamage
    {
        get
        {
            // The sum is truncated to an int. Example: 12.5 gun damage plus 3.75 character damage
            // gives 16.
            return (int)(gunSlider.gunDamage + characterSlider.characterDamage);
        }
    }
    
    public int gunDuration
    {
        get
        {
            return (int)gunSlider.gunDuration;
        }
    }

    public string meleeName
    {
        get
        {
            return meleeSlider.meleeName;
        }
    }
    
    public int meleeLevel
    {
        get
        {
            return meleeSlider.meleeLevel;
        }
    }
    
    public int meleeDamage
    {
        get
        {
            return (int)(meleeSlider.meleeDamage + characterSlider.characterDamage);
        }
    }
    
    public int meleeDuration
    {
        get
        {
            return (int)meleeSlider.meleeDuration;
        }
    }
    
    public string characterName
    {
        get
        {
            return characterSlider.characterName;
        }
    }
    
    public int characterDuration
    {
        get
        {
            return (int)characterSlider.characterDuration;
        }
    }
    
	void OnEnable()
    {
		// Every enable resets the preview's rotation, so a spin the player made earlier does not
		// carry over.
		transform.rotation = Quaternion.identity;
        
		// OnEnable only reloads the indices; renderer visibility is applied in Start and by the
		// Equip and Show methods.
		sGun = GlobalManager.selectedGun;
        sMelee = GlobalManager.selectedMelee;
        sCharacter = GlobalManager.selectedPlayer;
		
	}
	
	void Awake()
    {
		animationController = GetComponent<UIPlayerAnimationController>();
	}
	
	void Start ()
    {
		// weapon selected
		sGun = GlobalManager.selectedGun;
        sMelee = GlobalManager.selectedMelee;
        sCharacter = GlobalManager.selectedPlayer;
		
		// character show
		for (int i = 0; i < characterList.Count; i++)
        {
			// Exactly one character renderer, the one at the selected index, ends up enabled.
			if (i != sCharacter)
            {
				characterList[i].enabled = false;
			}
			else
            {
				characterList[i].enabled = true;
			}
		}
        
        for (int i = 0; i < gunWeaponList.Count; i++)
        {
			if (i != sGun)
            {
				gunWeaponList[i].renderer.enabled = false;
			}
			else
            {
				gunWeaponList[i].renderer.enabled = true;
                
                // A double gun also enables the entry just before it, so a pair sits in two
                // neighbouring entries with the flagged one second. The flagged entry must
                // therefore not be at index 0.
                if (gunWeaponList[i].isDouble)
                {
                    gunWeaponList[i - 1].renderer.enabled = true;
                }
			}
        }
        
		// At start every melee renderer and child renderer is hidden, so the preview always opens
		// showing the gun.
		for (int i = 0; i < meleeWeaponList.Count; i++)
        {
			meleeWeaponList[i].renderer.enabled = false;
            if (meleeWeaponList[i].childRenderer)
            {
                meleeWeaponList[i].childRenderer.enabled = false;
            }
		}
        
        // The selected gun's idle clip starts the preview animation, so sGun must be a valid index
        // into gunWeaponList.
        animationController.Play(gunWeaponList[sGun].idleAnimation);
	}
	
	public void SetRotate(float offset)
    {
        // The angle is scaled by frame time, so the spin per unit of drag does not depend on frame
        // rate; the offset's sign is flipped.
        transform.RotateAround(Vector3.up, -offset * rotateSpeed * Time.deltaTime);
	}
    
    public void EquipCharacter(int index)
    {
        sCharacter = index;
        GlobalManager.selectedPlayer = index;
		// The choice is kept across sessions under this key, as well as in GlobalManager for the
		// current run.
		PlayerPrefs.SetInt("_LAST_SELECTED_CHARACTER", index);
        
        // character show
		for (int i = 0; i < characterList.Count; i++)
        {
			if (i != sCharacter)
            {
				characterList[i].enabled = false;
			}
			else
            {
				characterList[i].enabled = true;
			}
		}
    }
	
    /// <summary>
    /// Same visibility pass as EquipCharacter, but it neither changes nor saves the selection,
    /// which suits a preview.
    /// </summary>
    public void ShowCharacter(int index)
    {
        // character show
		for (int i = 0; i < characterList.Count; i++)
        {
			if (i != index)
            {
				characterList[i].enabled = false;
			}
			else
            {
				characterList[i].enabled = true;
			}
		}
    }
	
	public void EquipGun(int index)
    {
	    sGun = index;
        GlobalManager.selectedGun = index;
		PlayerPrefs.SetInt("_LAST_SELECTED_GUN", index);
        
		for (int i = 0; i < gunWeaponList.Count; i++)
        {
			if (i != sGun)
            {
				gunWeaponList[i].renderer.enabled = false;
			}
			else
            {
				gunWeaponList[i].renderer.enabled = true;
                
                if (gunWeaponList[i].isDouble)
                {
                    gunWeaponList[i - 1].renderer.enabled = true;
                }
			}
		}
		
		// Equipping a gun hides every melee weapon, because only one kind of weapon is shown at a
		// time.
		for (int i = 0; i < meleeWeaponList.Count; i++)
        {
			meleeWeaponList[i].renderer.enabled = false;
            if (meleeWeaponList[i].childRenderer)
            {
                meleeWeaponList[i].childRenderer.enabled = false;
            }
		}
		
		// Here index equals sGun, so the animation matches the gun just made visible.
		animationController.SetGun(gunWeaponList[index]);
	}
    
    /// <summary>
    /// Shows a gun and its idle pose without changing the stored selection.
    /// </summary>
    public void ShowGun(int index)
    {
        for (int i = 0; i < gunWeaponList.Count; i++)
        {
			if (i != index)
            {
				gunWeaponList[i].renderer.enabled = false;
			}
			else
            {
				gunWeaponList[i].renderer.enabled = true;
                
                if (gunWeaponList[i].isDouble)
                {
                    gunWeaponList[i - 1].renderer.enabled = true;
                }
			}
		}
		
		for (int i = 0; i < meleeWeaponList.Count; i++)
        {
			meleeWeaponList[i].renderer.enabled = false;
            if (meleeWeaponList[i].childRenderer)
            {
                meleeWeaponList[i].childRenderer.enabled = false;
            }
		}
		
        if (animationController)
        {
            animationController.SetGun(gunWeaponList[index]);
        }
    }
	
	public void EquipMelee(int index)
    {
	    sMelee = index;
        GlobalManager.selectedMelee = index;
		PlayerPrefs.SetInt("_LAST_SELECTED_MELEE", index);
        
		// Melee weapons may carry a child renderer, which is shown or hidden together with the
		// main one.
		for (int i = 0; i < meleeWeaponList.Count; i++)
        {
            if (i != sMelee)
            {
                meleeWeaponList[i].renderer.enabled = false;
                
                if (meleeWeaponList[i].childRenderer)
                {
                    meleeWeaponList[i].childRenderer.enabled = false;
                }
            }
            else
            {
                meleeWeaponList[i].renderer.enabled = true;
                
                if (meleeWeaponList[i].childRenderer)
                {
                    meleeWeaponList[i].childRenderer.enabled = true;
                }
                
                // Double melee weapons follow the same pairing rule as guns: the entry before the
                // flagged one is shown as well.
                if (meleeWeaponList[i].isDouble)
                {
                    meleeWeaponList[i - 1].renderer.enabled = true;
                }
            }
        }
        
		// Showing a melee weapon hides every gun.
		for (int i = 0; i < gunWeaponList.Count; i++)
        {
			gunWeaponList[i].renderer.enabled = false;
		}
		
        if (animationController)
        {
            animationController.SetMelee(meleeWeaponList[index]);
        }
	}
    
    public void ShowMelee(int index)
    {
		for (int i = 0; i < meleeWeaponList.Count; i++)
        {
            if (i != index)
            {
                meleeWeaponList[i].renderer.enabled = false;
                
                if (meleeWeaponList[i].childRenderer)
                {
                    meleeWeaponList[i].childRenderer.enabled = false;
                }
            }
            else
            {
                meleeWeaponList[i].renderer.enabled = true;
                
                if (meleeWeaponList[i].childRenderer)
                {
                    meleeWeaponList[i].childRenderer.enabled = true;
                }
                
                if (meleeWeaponList[i].isDouble)
                {
                    meleeWeaponList[i - 1].renderer.enabled = true;
                }
            }
        }
        
		for (int i = 0; i < gunWeaponList.Count; i++)
        {
			gunWeaponList[i].renderer.enabled = false;
		}
		
        if (animationController)
        {
            animationController.SetMelee(meleeWeaponList[index]);
        }
    }
    
    /// <summary>
    /// The gun and character sliders reset only once animationController has been found in Awake;
    /// the melee slider is not reset here.
    /// </summary>
    public void Restart()
    {
        if (animationController)
        {
            gunSlider.ResetShow();
            characterSlider.ResetShow();
        }
    }
}
