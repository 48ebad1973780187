/*
 * Acts as a stage button on its parent LevelSlider. Start wraps four touch handlers in delegates
 * that handleInput passes to buttonBehaviour. The button darkens while a touch stays inside it,
 * and release asks the slider to select this stage. OnEnable locks endless buttons whose
 * prerequisite stageLevel entry is negative and re-selects the saved stage for the current menu
 * mode. SetLevel shows lock or star textures for normal stages.
 */
using UnityEngine;

public class StageButtonController : ButtonControll
{
	private TouchDownMethod stageTouchDownMethod;
	private TouchDragInMethod stageTouchDragInMethod;
	private TouchDragOutMethod stageTouchDragOutMethod;
	private TouchUpMethod stageTouchUpMethod;
	private bool isStageDragInArea;
	
	public int stageIndex;//标示数据是用哪个stage文件的
	public bool isEndless = false;
	public GUITexture typeGuitexture;
	public Texture2D normalTexture;
	public Texture2D lockTexture;
	public GUIText lockText;
	public Texture2D emptyStar;
	public Texture2D haveStar;
	public GUITexture[] star;
	
	private LevelSlider levelSlider;//该按钮所滑动到的那张地图所在的管理器
	private int level = -1;//该关卡的类型，小于0时被锁定
	private bool canTouch = true;//是否可以按这个按钮，无尽模式某些关卡的按钮不可点
	
	public int getLevel{
		get{
			return this.level;
		}
	}
	
	/// <summary>
	/// Touches starting while the slider moves are ignored, so no drag state is set.
	/// </summary>
	private void stageTouchDown(){
		if(levelSlider.isSliding)
			return;
		isStageDragInArea = true;
		base.SetDark(buttons[0]);
		if(!isEndless){
			SetDark(typeGuitexture);
		}
	}
	
	private void stageDragIn(){
		if(levelSlider.isSliding)
			return;
		if(!isStageDragInArea){
			isStageDragInArea = true;
			base.SetDark(buttons[0]);
			if(!isEndless){
				SetDark(typeGuitexture);
			}
		}
	}
	
	private void stageDragOut(){
		if(isStageDragInArea){
			isStageDragInArea = false;
			base.ResetDark(buttons[0]);
			if(!isEndless){
				ResetDark(typeGuitexture);
			}
		}
	}
	
	/// <summary>
	/// Darkness is reset first; endless stages then need stageLevel[15 * (stageIndex + 1)]
	/// non-negative, e.g. entry 30 for stageIndex 1.
	/// </summary>
	private void stageTouchUp(){
		if(isStageDragInArea){
			isStageDragInArea = false;
			base.ResetDark(buttons[0]);
			if(!isEndless){
				ResetDark(typeGuitexture);
			}
            else if(GlobalManager.stageLevel[15 * (stageIndex + 1)] < 0){//无尽模式，前一个关卡没打过，直接返回，不让进入该关卡
                return ;
            }
            levelSlider.SelectLevelAndGotoNext(this);
		}
	}
	
	/// <summary>
	/// levelSlider comes from Awake, which Unity runs before OnEnable; a parent without LevelSlider
	/// leaves it null and skips this setup.
	/// </summary>
	protected override void OnEnable(){
		base.OnEnable();
		if(levelSlider){
            if(isEndless){
                this.canTouch = (GlobalManager.stageLevel[15 * (stageIndex + 1)] >= 0);
                this.lockText.enabled = !this.canTouch;
                if(!this.canTouch){
                    base.SetDark(buttons[0]);
                }
            }
            if(this.levelSlider.levelController.endlessMenu && this.isEndless && this.stageIndex == GlobalManager.selectedEndlessStage){
                levelSlider.SelectLevelOnEnable(this);
            }
            else if(!this.levelSlider.levelController.endlessMenu && !this.isEndless && this.stageIndex == GlobalManager.selectedStage){
                levelSlider.SelectLevelOnEnable(this);
            }
		}
	}
	
	void Awake(){
		levelSlider = transform.parent.GetComponent<LevelSlider>();
	}
	
	// Use this for initialization
	protected override void Start(){
		base.Start();
		stageTouchDownMethod = new TouchDownMethod(stageTouchDown);
		stageTouchDragInMethod = new TouchDragInMethod(stageDragIn);
		stageTouchDragOutMethod = new TouchDragOutMethod(stageDragOut);
		stageTouchUpMethod = new TouchUpMethod(stageTouchUp);
	}
	
	/// <summary>
	/// A locked endless button skips base input handling as well.
	/// </summary>
	protected override void handleInput(){
		if(!this.canTouch){
			return ;
		}
		base.handleInput();
		buttonBehaviour(position,phase,buttons[0].buttonGUITexture,stageTouchDownMethod,stageTouchDragInMethod,stageTouchDragOutMethod,stageTouchUpMethod);
	}
	
	/// <summary>
	/// level keeps stars in its low three bits, and stars fill only when bit 0 is set: 5 (binary
	/// 101) fills two stars, while 6 (110) counts two bits but shows all empty.
	/// </summary>
	public void SetLevel(int stageLevel){
		this.level = stageLevel;
        if(isEndless){  //无尽模式不需要在此设置整张图的纹理，无尽模式图片的纹理在编辑器中设置
            return ;
        }
		if(level < 0){//没有打开的关卡
			this.typeGuitexture.texture = this.lockTexture;
			for(int i=0;i<3;i++)
			{
				this.star[i].enabled = false;
			}
		}
		else{//已经开启了的关卡
			this.typeGuitexture.texture = this.normalTexture;
			
			int starCount = 0;
            bool isRemark  = (level & 1) != 0;
			for(int i=0; i<3; i++){
				if((level >> i & 1) != 0){
					starCount++;
				}
			}
			for(int i=0;i<3;i++)
			{
				this.star[i].enabled = true;
				if(starCount > i && isRemark){
					this.star[i].texture = this.haveStar;
				}
				else{
					this.star[i].texture = this.emptyStar;
				}
			}
		}
	}

	private void SetDark(GUITexture buttonTexture){
		// Halving Color.grey also halves alpha, giving (0.25, 0.25, 0.25, 0.5).
		buttonTexture.color = Color.grey/2;
	}
	
	private void ResetDark(GUITexture buttonTexture){
		buttonTexture.color = Color.grey;
	}
}
