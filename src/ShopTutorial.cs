/*
 * Runs the shop tutorial as a fixed sequence of steps: entering the shop, entering enhance,
 * enhancing, then sliding. Start initialises and disables every step component and begins at the
 * first step. StartCurrentTutorial starts the current step, and StopCurrentTutorial stops it and
 * moves to the next, destroying this object after the slide step. The remaining methods forward
 * tag, slide and quit actions to step components, or enable single buttons through UIController.
 */
using UnityEngine;

public class ShopTutorial : MonoBehaviour
{
    public Transform boardTr;
    public EnterShopTutorial enterShopTutorial;
    public EnterEnhanceTutorial enterEnhanceTutorial;
    public EnhanceTutorial enhanceTutorial;
    public SlideTutorial slideTutorial;

    private enum ShopTutorialState { EnterShop, EnterEnhance, Enhance, Slide, QuitShop }
    private ShopTutorialState state;

    void Awake(){

    }
    
    // Use this for initialization
    void Start ()
    {
        // Each step is initialised and then disabled, so none updates until StartCurrentTutorial
        // enables it.
        enterShopTutorial.Init();
        enterShopTutorial.enabled = false;

        enterEnhanceTutorial.Init();
        enterEnhanceTutorial.enabled = false;

        enhanceTutorial.Init();
        enhanceTutorial.enabled = false;

        slideTutorial.Init();
        slideTutorial.enabled = false;

        state = ShopTutorialState.EnterShop;
    }

    /// <summary>
    /// QuitShop has no case, so reaching it does nothing.
    /// </summary>
    public void StartCurrentTutorial(){

        switch(state){
        case ShopTutorialState.EnterShop:
            enterShopTutorial.StartTutorial();
            break;
        case ShopTutorialState.EnterEnhance:
            enterEnhanceTutorial.StartTutorial();
            break;
        case ShopTutorialState.Enhance:
            enhanceTutorial.StartTutorial();
            break;
        case ShopTutorialState.Slide:
            slideTutorial.StartTutorial();
            break;
        }
    }

    /// <summary>
    /// Must be paired with StartCurrentTutorial, since each call both stops the current step and
    /// advances to the next one.
    /// </summary>
    public void StopCurrentTutorial(){
        switch(state){
        case ShopTutorialState.EnterShop:
            enterShopTutorial.StopTutorial();
            state = ShopTutorialState.EnterEnhance;
            break;
        case ShopTutorialState.EnterEnhance:
            enterEnhanceTutorial.StopTutorial();
            state = ShopTutorialState.Enhance;
            break;
        case ShopTutorialState.Enhance:
            enhanceTutorial.StopTutorial();
            state = ShopTutorialState.Slide;
            break;
        case ShopTutorialState.Slide:
            // Destroying the object ends the whole sequence after the slide step.
            Destroy(this.gameObject);
            break;
        }        
    }

    /// <summary>
    /// Runs only when the sequence has reached the Enhance step, and is ignored otherwise.
    /// </summary>
    public void StartEnhanceTutorial(){
        if(state == ShopTutorialState.Enhance){
            StartCurrentTutorial();
        }
    }

    public void StopEnhanceTutorial(){
        enhanceTutorial.StartQuitTutorial();
    }

    /// <summary>
    /// Both tag and slide stopping go to the enter-enhance step component.
    /// </summary>
    public void StopTagTutorial(){
        enterEnhanceTutorial.StopTagTutorial();
    }

    public void StopSlideTutorial(){
        enterEnhanceTutorial.StopSlideTutorial();
    }
    
    /// <summary>
    /// These methods only enable one UI button each through the UIController singleton.
    /// </summary>
    public void EnableShopButton(){
        UIController.GetInstance().EnableShopButton();
    }
    
    public void EnableEnhanceButton(){
        UIController.GetInstance().EnableEnhanceButton();
    }
    
    public void EnableUpgradeButton(){
        UIController.GetInstance().EnableUpgradeButton();
    }
    
    public void EnableEnableQuitButton(){
        UIController.GetInstance().EnableQuitButton();
    }
    
    public void EnableTagButton(){
        UIController.GetInstance().EnableTagButton();
    }

    public void EnableBackButton(){
        UIController.GetInstance().EnableBackButton();
    }
}
