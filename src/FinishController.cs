/*
 * Drives the end-of-stage results screen as a chain of timed phases run from Update. The panel
 * slides in, the win or lose banner scales, three bonus rows appear, newly earned stars pop in and
 * the money total counts up. Start works out the outcome once and saves the stage level and money
 * to GlobalManager at once, so the animation only replays values already stored. Start may also
 * queue a rate, shop or endless menu. That menu opens when the banner finishes and blocks the
 * restart and next buttons until ResetTouch is called. Both buttons act on touch release.
 */
using UnityEngine;

public class FinishController : ButtonControll {
	
	
	private TouchDownMethod restartTouchDownMethod;
	private TouchDragInMethod restartTouchDragInMethod;
	private TouchDragOutMethod restartTouchDragOutMethod;
	private TouchUpMethod restartTouchUpMethod;
	
	private TouchDownMethod nextTouchDownMethod;
	private TouchDragInMethod nextTouchDragInMethod;
	private TouchDragOutMethod nextTouchDragOutMethod;
	private TouchUpMethod nextTouchUpMethod;
	
	private bool isRestartDragInArea = false;
	private bool isNextDragInArea = false;
	
	public GUITexture winTexture;
	public GUITexture loseTexture;
	public GUITexture[] star;
	public RealTimeParticle[] starParticle;
	public GUIText moneyText;
	public GUIText killText;
	public Camera starParticleCamera;
	public GUITexture finishMask;
	public GameObject rateMenu;
	public GameObject storeMenu;
	public GameObject endlessMenu;
	
	
	private Vector3 startPosition = new Vector3(0, 1, 0);
    private Vector3 middlePosition = new Vector3(0, -0.05f, 0);
    private Vector3 endPostion = Vector3.zero;
    
    private float moveSpeed = 3f;
    private bool enterMove = false;
    private bool inverseMove = false;
    private float startTime;
    
    private Vector3 startScale = new Vector3(2,2,1);
    private Vector3 middleScale = new Vector3(-0.05f,-0.03f,0);
    private Vector3 endScale = Vector3.zero;
    
    private float scaleSpeed = 1.5f;
    
    /// <summary>
    /// These are phase flags. Update runs only the first one that is set, in the order enterMove,
    /// showResult, showBonus, showStar, addMoney, and the end of each phase sets the next.
    /// </summary>
    private bool showResult = false;
    
    private GUITexture resultTexture;
    
    private FinishBonusController bonusController;
    
    
    private bool showBonus = false;
    private int showBonusIndex = 0;
    
    private float showBonusSpeed = 0.3f;
    private bool showStar = false;
    
    private int showStarIndex = 0;
    
    private float showStarSpeed = 0.8f;
    
    private Vector3 startSize = new Vector3(0.7f,0.7f,0);
    private Vector3 middleSize = new Vector3(-0.01f,-0.01f,0);
    private Vector3 endSize = Vector3.zero;
    
    private bool addMoney = false;
    
    private int money = 0;
    
    private int maxMoney=0;
    
    private float addMoneySpeed = 0.2f; 
    
    /// <summary>
    /// This flag is shared by the slide sound, played once at its start, and the counting sound of
    /// the money phase. It is reset when the slide ends so the money phase can use it again.
    /// </summary>
    private bool numberSoundPlayed = false;
    
    
    private int currentSelectedStageIndex = 0;
    
    /// <summary>
    /// This is false while a rate, shop or endless menu is queued or open. The close button in
    /// EndlessIntroButtonController turns it back on through ResetTouch.
    /// </summary>
    private bool canTouch = true;
    
    private bool showRate = false;
    
    private bool showShop = false;
    
    private bool showEndless = false;
    
	void restartTouchDown(){	
		SetScaleAndColor(buttons[0]);
	}
	void restartDragIn(){
		
		if(!isRestartDragInArea){
			
			SetScaleAndColor(buttons[0]);
			isRestartDragInArea = true;
		}
	}
	void restartDragOut(){
		
		if(isRestartDragInArea){
			isRestartDragInArea = false;
			ResetScaleAndColor(buttons[0]);
		}
	}
	void restartTouchUp(){
		
		isRestartDragInArea = false;
		ResetScaleAndColor(buttons[0]);
		
		// Writes back the stage index captured in Start, so a restart replays that stage even if
		// selectedStage changed since.
		if(!GlobalManager.selectedStageIsEndless){
			GlobalManager.selectedStage = currentSelectedStageIndex;
		}
		
		
		AudioController.GetInstance().PlayButtonSound();
		
		Platform.CloseFeatureView();
		GameController.GetInstance().GameRestart();
	}
	
	void nextTouchDown(){
		SetScaleAndColor(buttons[1]);
	}
	void nextDragIn(){
		
		if(!isNextDragInArea){
			
			SetScaleAndColor(buttons[1]);
			isNextDragInArea = true;
		}
	}
	void nextDragOut(){
		
		if(isNextDragInArea){
			
			isNextDragInArea = false;
			ResetScaleAndColor(buttons[1]);
		}
	}
	void nextTouchUp(){
		
		isNextDragInArea = false;
		ResetScaleAndColor(buttons[1]);
		
		AudioController.GetInstance().PlayButtonSound();
		
		Platform.CloseFeatureView();
		GameController.GetInstance().GameReturn();
	}
	
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		transform.position = startPosition;
		startTime = Time.realtimeSinceStartup;
		enterMove = true;
		inverseMove = false;
	}
	
	
	protected override void Start(){
		
		base.Start();
		
		
		restartTouchDownMethod = restartTouchDown;
		restartTouchDragInMethod = restartDragIn;
		restartTouchDragOutMethod = restartDragOut;
		restartTouchUpMethod = restartTouchUp;
		
		nextTouchDownMethod = nextTouchDown;
		nextTouchDragInMethod = nextDragIn;
		nextTouchDragOutMethod = nextDragOut;
		nextTouchUpMethod = nextTouchUp;
	
		if(GameController.GetInstance().isWin){
			resultTexture = winTexture;
		}
		else{
			resultTexture = loseTexture;
		}
		
		// Both banners stay hidden until the slide ends. The chosen one starts at scale (2,2,1)
		// and is shrunk during showResult.
		winTexture.enabled = loseTexture.enabled = false;
		resultTexture.transform.localScale = startScale;
		
		
		money = GameController.GetInstance().getScore;
		moneyText.text = money.ToString();
		
		killText.text = GameController.GetInstance().getKillCount.ToString();
		
		bonusController = GetComponent<FinishBonusController>();		
		bonusController.Hide();
		
		currentSelectedStageIndex = GlobalManager.selectedStage;
		
		
		// Example: a score of 120 and a bonus of 80 give maxMoney 200. That whole amount is stored
		// now, before the counter animates.
		maxMoney = money + bonusController.addMoney;
		GlobalManager.SetStageLevel(bonusController.getFinishStageLevel,GameController.GetInstance().isWin);
		GlobalManager.ChangeMoney(maxMoney);
		
		
		// Stars the player already held before this stage are shown at once. Only the rest are
		// animated later.
		for(int i=0; i<star.Length; i++){
			
			if(i<bonusController.getOldArchiveAmount){
				star[i].enabled = true;
			}
			else{
				star[i].enabled = false;
			}
			
			Transform t = starParticle[i].transform;
			// Scales the particle x position by the aspect ratio relative to 800x480. On 800x480
			// the factor is 1, and on 1280x720 it is about 1.07.
			t.position = new Vector3(t.position.x*Screen.width*480/Screen.height/800,t.position.y,t.position.z);
		}
		// The star animation starts at the first star not held before.
		showStarIndex = bonusController.getOldArchiveAmount;
		
		starParticleCamera.gameObject.active = true;
		
		Platform.ShowFeatureView(2);
		GlobalManager.finishTimes ++;	
		
		if(GameController.GetInstance().isWin){
			
			// Reports the stage as a 1-based number, so index 0 is sent as "1".
			Platform.LevelWinFlurrySend((currentSelectedStageIndex+1).ToString());
			GlobalManager.continousLoseTimes = 0;
		}
		else{
			Platform.LevelFailFlurrySend((GlobalManager.selectedStage+1).ToString());
		}
		// On a loss in a non-endless stage past the first, the shop opens the first time that
		// stage is lost. After that it opens on every second loss in a row: the first loss
		// increments the counter and the next one finds it above 0, opens the shop and clears it.
		// Wins clear the counter too.
		if(!GameController.GetInstance().isWin
			&& GameController.GetInstance().getStageType != StageType.endless1
			&& GameController.GetInstance().getStageType != StageType.endless2
			&& GlobalManager.selectedStage>0){
			if(GlobalManager.showedShopIntroList[GlobalManager.selectedStage] ==0){

				canTouch = false;
				
				showShop = true;
			
				GlobalManager.continousLoseTimes = 0;
			
				GlobalManager.SetShopIntro(GlobalManager.selectedStage);
			}
			else if(GlobalManager.continousLoseTimes > 0){
				
				canTouch = false;
				
				showShop = true;
			
				GlobalManager.continousLoseTimes = 0;
			}
			else{
				
				GlobalManager.continousLoseTimes ++;
			}
		}
		
		
		// Winning stage index 5 unrated queues the rate menu, and winning stage index 15 queues
		// the endless intro, each only once. Only when neither applies is the full-screen check
		// run.
		if(!GlobalManager.isRated 
			&& !GlobalManager.selectedStageIsEndless 
				&& GlobalManager.selectedStage == 5
					&& GameController.GetInstance().isWin){
			
			canTouch = false;
			showRate = true;
			GlobalManager.SetRate();
		}
		else if(!GlobalManager.showedEndlessIntro
			&& !GlobalManager.selectedStageIsEndless 
				&& GlobalManager.selectedStage == 15
					&& GameController.GetInstance().isWin){
			
			canTouch = false;
			showEndless = true;
			GlobalManager.SetShowedEndlessIntro();
		}
		
		else{
			
			
			// Every third finish shows the full-screen view if it is ready. If it is not ready,
			// finishTimes is stepped back so the next finish retries. For example, 3 becomes 2,
			// and the next finish brings it back to 3.
			if(GlobalManager.finishTimes % 3 ==0){
				if(Platform.IsFullScreenReady()){
					Platform.ShowFullScreen();
				}
				else{
					GlobalManager.finishTimes--;
				}
			}
		}
	}
	

	protected override void Update(){
		
		
		// Escape closes the full-screen view. Input waits until that view is gone and touch is
		// allowed, while the animation keeps running.
		if(Platform.isFullScreenShowing){
			
			if(Input.GetKeyDown(KeyCode.Escape)){
				Platform.CloseFullScreen();
			}
		}
		
		if(!Platform.isFullScreenShowing && canTouch){
			
			handleInput();
		}
		
		if(enterMove){
			
			if(!numberSoundPlayed){
				AudioController.GetInstance().PlayCustomSound(0,false);
				numberSoundPlayed = true;
			}
			
			if(!inverseMove){
			
				transform.position =  Vector3.Lerp(transform.position,middlePosition,Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));
		
				// The first leg moves down from y = 1 and ends once y is below -0.04. The second
				// leg rises to 0 and ends once y is above -0.005.
				float distance = transform.position.y - middlePosition.y ;
			
				if(distance < 0.01f){
				
					transform.position = middlePosition;
					inverseMove = true;
					startTime = Time.realtimeSinceStartup;
				}
			}
			else{
				
				transform.position =  Vector3.Lerp(transform.position,endPostion,Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));
		
				float distance = endPostion.y - transform.position.y;
			
				if(distance < 0.005f){
				
					transform.position = endPostion;
					enterMove = false;
					
					// Backdating the clock by 0.3 s makes the banner's scale lerp start at factor
					// 0.45 (0.3 * 1.5) instead of 0.
					startTime = Time.realtimeSinceStartup - showBonusSpeed;
					showResult = true;
					
					// inverseMove is shared by every phase, so it is cleared here for the banner's
					// first leg.
					inverseMove = false;
					
					numberSoundPlayed = false;
				}
			}	
		}
		else if(showResult){
			
			
			if(!resultTexture.enabled){
				resultTexture.enabled = true;
				AudioController.GetInstance().PlayCustomSound(0,false);
			}
			
			if(!inverseMove){
			
				resultTexture.transform.localScale =  Vector3.Lerp(resultTexture.transform.localScale,middleScale,Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * scaleSpeed));
		
				// The first leg shrinks x from 2 until it drops below -0.04. The second leg then
				// grows it back until it passes -0.005 and snaps to zero.
				float distance = resultTexture.transform.localScale.x - middleScale.x;
			
				if(distance < 0.01f){
				
					resultTexture.transform.localScale = middleScale;
					inverseMove = true;
					startTime = Time.realtimeSinceStartup;
				}
			}
			else{
				
				resultTexture.transform.localScale =  Vector3.Lerp(resultTexture.transform.localScale,endScale,Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * scaleSpeed));
		
				float distance = endScale.x - resultTexture.transform.localScale.x;
			
				if(distance < 0.005f){
				
					resultTexture.transform.localScale = endScale;
					showResult = false;
					
					showBonus = true;
					
					
					startTime = Time.realtimeSinceStartup;
					
					// Only one queued menu opens, checked in the order rate, shop, endless. Its
					// mask covers the screen while canTouch stays false.
					if(showRate){
				
						rateMenu.SetActiveRecursively(true);
						finishMask.enabled = true;
					}
					else if(showShop){
						
						storeMenu.SetActiveRecursively(true);
						finishMask.enabled = true;
					}
					else if(showEndless){
						
						endlessMenu.SetActiveRecursively(true);
						finishMask.enabled = true;
					}
				}
			}
		}
		else if(showBonus){
			
			// Shows bonus rows 0, 1 and 2, one every 0.3 s with a click sound each. The showResult
			// exit leaves startTime at the end of the banner, so row 0 appears 0.3 s after it.
			if(Time.realtimeSinceStartup-startTime > showBonusSpeed && showBonusIndex <=2 ){
				
				AudioController.GetInstance().PlayButtonSound();
				bonusController.Show(showBonusIndex);
				showBonusIndex ++;
				startTime = Time.realtimeSinceStartup ;
			}
			
			
			// After the third row, the screen waits 0.5 s before starting the stars. addMoney is
			// set at the same time, but it runs only after showStar clears.
			if(showBonusIndex>2 && Time.realtimeSinceStartup-startTime > 0.5f){
				
				showBonus = false;
				showStar = true;
				addMoney = true;
				
                startTime = Time.realtimeSinceStartup;
			}
		}
		else if(showStar){
			
			// A loss skips the star phase entirely and goes straight to counting money.
			if(!GameController.GetInstance().isWin){
				showStar = false;
				return;
			}
			
			// The phase ends when the index reaches archiveAmount. For example, with 1 old and 3
			// earned stars, indices 1 and 2 are animated.
			if(showStarIndex > bonusController.archiveAmount-1){
				
				showStar = false;
				return;
			}
			
			// Each star is enabled only here, which starts its two legs with a fresh clock.
			if(!star[showStarIndex].enabled){
				star[showStarIndex].transform.localScale = startSize;
				star[showStarIndex].enabled = true;
				inverseMove = false;
				
				startTime = Time.realtimeSinceStartup;
			}
			
			if(!inverseMove){
			
				// The factor is elapsed*0.8, so it reaches 1 after 1.25 s. Reaching the middle
				// size plays the star sound and, if effects are on, that star's particles.
				star[showStarIndex].transform.localScale =  Vector3.Slerp(star[showStarIndex].transform.localScale,middleSize,Mathf.Clamp01((Time.realtimeSinceStartup - startTime)*showStarSpeed));
		
				float distance = star[showStarIndex].transform.localScale.x - middleSize.x;
			
				if(distance < 0.01f){
				
					star[showStarIndex].transform.localScale = middleSize;
					startTime = Time.realtimeSinceStartup ;
					inverseMove = true;
					AudioController.GetInstance().PlayStarSound();
					if(GlobalManager.useEffects){
						starParticle[showStarIndex].Play();
					}
					
				}
			}
			else{
				
				star[showStarIndex].transform.localScale =  Vector3.Slerp(star[showStarIndex].transform.localScale,endSize,Mathf.Clamp01((Time.realtimeSinceStartup - startTime) *showStarSpeed));
		
				float distance =endSize.x - star[showStarIndex].transform.localScale.x;
			
				if(distance < 0.005f){
				
					star[showStarIndex].transform.localScale = endSize;
					// Moving to the next index lets the next Update enable the following star.
					showStarIndex ++;
					
					startTime = Time.realtimeSinceStartup ;
					
				}
			}
		}
		else if(addMoney){
			
			// When there is no bonus, money already equals maxMoney, so the phase ends after a
			// single pass.
			if(money == maxMoney){
				
				addMoney = false;
			}
			else if(!numberSoundPlayed){
				
				
				AudioController.GetInstance().PlayCustomSound(2,true);
				numberSoundPlayed = true;
			}
			
			float tempMoney = money;
			// Lerps from the current count toward maxMoney with a factor of elapsed*0.2, which
			// reaches 1 after 5 s. The cast to int truncates each step.
			tempMoney = Mathf.Lerp(tempMoney,maxMoney,Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * addMoneySpeed)); 
			
			money = (int)tempMoney;
			
			// Counting stops early once the remainder is below 5% of the bonus. For example, with
			// a bonus of 200 and a max of 300, it snaps once money passes 290.
			if(maxMoney - money < bonusController.addMoney * 0.05f){
				
				money = maxMoney;	
				addMoney = false;
				AudioController.GetInstance().StopCustomSound();
			}
			
			
			moneyText.text = money.ToString();
		}
	}
	protected override void handleInput(){
		
		base.handleInput();

		buttonBehaviour(position,phase,buttons[0].buttonGUITexture,restartTouchDownMethod,restartTouchDragInMethod,restartTouchDragOutMethod,restartTouchUpMethod);
		
		buttonBehaviour(position,phase,buttons[1].buttonGUITexture,nextTouchDownMethod,nextTouchDragInMethod,nextTouchDragOutMethod,nextTouchUpMethod);
	}
	
	public void SetNotTouch(){
		
		canTouch = false;
	}
	
	public void ResetTouch(){
		
		canTouch = true;
	}
}
