using UnityEngine;
using System.Collections.Generic;

//class is used change the page when using left and right arrows or swiping with mouse or finger, along with changing the level according to the current page
public class LevelSlider : MonoBehaviour {
		
	public List<StageButtonController> stageList; //the list of stages that are sliding up and down
	public LevelSelectButtonController levelController; //the controller used to handle buttons on the select screen
	int curPage; //the current page of the stages that we are in
	int maxPage = -1; //the max page of the stages, by default it is negative but in Start method, it will be calculated
	int pageStageAmount = 10; //the amount of stages per page, this can be changed by the developer
	Vector3 deltaPosition = new Vector3(0.05f, 0f, 0f); //the amount of movement applied to the transform when a swipe is done
	float moveSpeed = 3f; //the speed of the animation of sliding
	Vector3 endPagePosition; //the position of the current slider transform when the page is completed sliding
	enum SlideState {PageSliding, SlideEnd} //the slide state that denotes the sliding state of the current class
	SlideState state = SlideState.SlideEnd; //the state is set to SlideEnd
	int selectedStageButtonController; //the StageButtonController index that is currently selected
	bool inverseMove; //this is used in the page moving in first animation stage, from the current position to towards direction of next/previous page, but at a little lower y axis so that it will look as it falls to the direction of the page is going
	Vector3 middlePosition; //the position of the current slider transform towards the direction of page's sliding direction, and at y:y-0.05f
	float startTime; //the time when the animation starts

	//property that determines whether it is sliding or not
	public bool isSliding{
		get{
			return (state == SlideState.PageSliding);	
		}		
	}
		
	//method that is called when the class is init and it is enabled
	void OnEnable(){
		//we calculate the current page according to the amount of pages per stage(10 by default)
		curPage = selectedStageButtonController / pageStageAmount;
		//state is set to slide end
		state = SlideState.SlideEnd;
		//we set the position of the slider transform
		transform.localPosition = Vector3.right * -curPage;
		//for loop that goes through all of the stages of this class
		for(int i = 0; i < stageList.Count; i++){
			//is the current index is between first of the current page and till the last index of the current page - 1
			if(i < curPage * (pageStageAmount) || i >= (curPage+1) * (pageStageAmount)){
				//we disable all those objects that are not in the current page
				stageList[i].gameObject.SetActiveRecursively(false);
			}
		}
	}
		
	//method is called when the top-most(first after init) frame
	void Start () {
		maxPage = (stageList.Count - 1)/pageStageAmount; //we calculate the max page
		state = SlideState.SlideEnd; //we set the state to slide end
		//for loop that goes through all of the stage that are in StageButtonController list
		for(int i = 0; i < stageList.Count; i++){
			//if it is endless stage, and the index of the currently selected endless stage is the one that was selected by the user
			if(levelController.endlessMenu && stageList[i].isEndless && stageList[i].stageIndex == GlobalManager.selectedEndlessStage){
				selectedStageButtonController = i; //under for loop we find the index of the stage which was selected
			}else if(!levelController.endlessMenu && !stageList[i].isEndless && stageList[i].stageIndex == GlobalManager.selectedStage){ 
				//otherwise if it is normal mode, we try to find the selected stage index
				selectedStageButtonController = i; //under for loop we find the index of the stage which was selected
			}
		}
		
		//obtain the current page based on stage index
		curPage = selectedStageButtonController / pageStageAmount; 
		//we set the position of the slider accordingly
		transform.localPosition = Vector3.right * -curPage;
		//for loop that goes through all of the stage button controller
		for(int i = 0; i < stageList.Count; i++){
			//is the current index is between first of the current page and till the last index of the current page - 1
			if(i < curPage * (pageStageAmount) || i >= (curPage+1) * (pageStageAmount)){
				//we disable all those objects that are not in the current page
				stageList[i].gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	void Update () {
		//if the state is Page Sliding
		if(state == SlideState.PageSliding){
			//if we are at the first stage of animation
			if(!inverseMove){
				//we change the position of the slider transform, to towards the direction of the movement
				transform.localPosition = Vector3.Lerp(transform.localPosition, middlePosition, Mathf.Clamp01((Time.time - startTime) * moveSpeed) );
				//if the difference is a little bit close to the position of middle position
				if(Mathf.Abs(transform.localPosition.x - middlePosition.x ) < 0.001f){
					transform.localPosition = middlePosition; //we set the position to the middle position
					inverseMove = true; //inverse move is true, to know next state
					startTime = Time.time; //we set the start time of the next stage
				}	
			}else{
				//we change the position of the slider transform, to towards the end position of the page
				transform.localPosition = Vector3.Lerp(transform.localPosition, endPagePosition, Mathf.Clamp01((Time.time - startTime) * moveSpeed) );
				//if the difference is a little bit close to the end position
				if(Mathf.Abs(transform.localPosition.x - endPagePosition.x ) < 0.001f){
					transform.localPosition = endPagePosition; //we set the position of the transform to the end position
					state = SlideState.SlideEnd; //state is set to slide end
				}	
			}
		}
	}
	
	//method that is called when slider is told to slide either to left or right
	//next boolean value is true if we wanted to go from left-to-right direction, or the next page
	public void Slide(bool next){		
		//if we are not at the first or last page
		if (next && curPage < maxPage) {//if we are at the current page which isn't maxPage, and we want to slide to next page
			//if we are at the current page which is equal to or greater than one, the previous page is hidden
			if(curPage > 0) {
				//we inactivate all of the objects in the previous page
				SetPageVisible(false, (curPage-1));
			}
						
			curPage++; //we increase the current page by one
			//state is set to slide
			state = SlideState.PageSliding;
			//we update the end page position and middle position
			endPagePosition = (float)curPage * -Vector3.right;
			middlePosition = endPagePosition - deltaPosition; 
			//we try to find the stage
			int button = ((selectedStageButtonController) + pageStageAmount);
			//but if it goes outside of the normal boundary
			if(button >= stageList.Count) {
				//then we just take the last stage
				button = stageList.Count - 1;
			}
			//we call the method that will select the stage on the new page
			SelectLevel(stageList[button]);
			//we set inverse move is false
			inverseMove = false;			
			//we obtain the start of the animation
			startTime = Time.time;
			//on the next level of page, we set all of the stages to be active
			SetPageVisible(true, curPage);
		}
		else if(next){
			state = SlideState.PageSliding; //we set state is sliding, since the button is pressed
			//this is shown when pressed button at the last page, and it is swiping to the right, so it will do like the swiping anim with a stop at the end
			endPagePosition = (float)curPage * -Vector3.right;
			middlePosition = endPagePosition - deltaPosition * 2f; //we set the middle position
			//we try to find the stage with its index
			int button = ((curPage + 1) * pageStageAmount) - 1;
			//but if we couldn't find it
			if(button >= stageList.Count){
				//then we obtain the last stage on the last page
				button = stageList.Count - 1;
			}
			//we call the method that will select the stage on the last page
			SelectLevel(stageList[button]);
			//we set inverse move is false
			inverseMove = false;
			//we obtain the start time
			startTime = Time.time;
		}
		else if(!next && curPage > 0){ 
			//otherwise if we are not on the first page, we move the page back
			if(curPage < maxPage){ //if the current page isn't at the max page
				//we set the page stages to be inactive at for loops, so that we will save resources
				SetPageVisible(false, (curPage+1));
			}
			curPage--; //we decrease the page by one
			//state is set to slide
			state = SlideState.PageSliding;
			//we update the end page position and middle position
			endPagePosition = (float)curPage * -Vector3.right;
			middlePosition = endPagePosition + deltaPosition; 			
			//we try to find the stage
			int button = ((selectedStageButtonController) - pageStageAmount);
			//but if it goes outside of the normal boundary
			if(button < 0){
				//we change the current index to zero, so this will use the first slider stage
				button = 0;
			}
			//we call the method that will select the stage on the new page
			SelectLevel(stageList[button]);
			//we set inverse move is false
			inverseMove = false;
			//we obtain the start of the animation
			startTime = Time.time;
			//on the next level of page, we set all of the stages to be active
			SetPageVisible(true, curPage);
		}
		else if(!next){ //otherwise if we are in the first page, and we want to swipe back
			state = SlideState.PageSliding; //we set state is sliding, since the button is pressed
			//this is shown when pressed button at the first page, and it is swiping to the left, so it will do like the swiping anim with a stop at the end
			endPagePosition = (float)curPage * -Vector3.right;
			middlePosition = endPagePosition + deltaPosition * 2f; //we change the middle position
			int button = (curPage * pageStageAmount); //we try to find the stage index
			if(button < 0){ //and if that button is below zero
				button = 0; //we set the index to zero, so it will be in the boundary
			}
			//we call the method that will select the stage on the first page
			SelectLevel(stageList[button]);
			inverseMove = false; //we set inverse move is false
			startTime = Time.time; //we obtain the initial start time
		}
	}
	
	//method that gets called when the user selects the level
	public void SelectLevel(StageButtonController stageButtonController){
		selectedStageButtonController = stageList.IndexOf(stageButtonController); //we try to find stage button controller index
		//if it is not valid
		if(selectedStageButtonController < 0) {			
			selectedStageButtonController = 0; //we simply select the first stage button controller index
			levelController.SelectLevel(stageList[selectedStageButtonController]); //we select the first stage
		}
		else {
			levelController.SelectLevel(stageButtonController); //we call the method that will select the level
		}
	}
	
	//method is called when stage is selected and next objects are activated
	public void SelectLevelAndGotoNext(StageButtonController stageButtonController){
		SelectLevel(stageButtonController); //we call the method that will select the level with the current stage button controller
		levelController.nextTouchUp(); //we call the method that will go to the next level
	}
	
	//method that is called when enabled
	public void SelectLevelOnEnable(StageButtonController stageButtonController){
		//if it is sliding, disable the input to select the according level
		if(state != SlideState.SlideEnd){
			return;		
		}
		//call the method select level with the current stage button controller
		SelectLevel(stageButtonController);
	}
	
	//method is called to set the level of every stage
	public void SetStageLevel(bool isEndless){
		for(int i = 0; i < stageList.Count; i++){ //for loop that goes through all stages
			int level = GlobalManager.GetStageLevel(i, isEndless); //we obtain the level of the current stage(i) and difficulty
			stageList[i].SetLevel(level); //we set the stage level to StageButtonController	
		}
	}
	
	//this methods is called when the page is changed, it is simply used to active/disable page stages so that we will load the objects per request
	void SetPageVisible(bool isVisible, int page){
		for(int i = page*pageStageAmount; i < (page+1)*(pageStageAmount) && i < stageList.Count; i++){
			//we set active
			stageList[i].gameObject.SetActiveRecursively(isVisible);
		}
	}
	
	//method is called to obtain the current page of stage
	public int GetCurpage(){
		return curPage;
	}
	
	//method is called to obtain maximum page of stage
	public int GetMaxPage(){
		return maxPage;
	}
}
