/*
 * Makeup tool item dragged with NGUI drag-and-drop. Pressing snaps it under the finger, using the
 * angle and offset from TargetButtonRecord, and releasing returns it to a fixed spot. Drag start,
 * move and end are reported through events. While a drag is running, the targetShieldTrans
 * collider is enabled, and drag end disables it again.
 */
using UnityEngine;
using System;

public class GameMakeupToolController : UIDragDropItem {

	public MakeupStepType  targetMakeupStepType{
		get; set;
	}
	UISprite selfUISprite;
	public  UISprite SelfUISprite{
		get {
			return selfUISprite;
		}
	}

	public event System.Action<GameMakeupToolController>  onDragStart , onDragUpdate , onDragEnd;
	public event System.Action<GameMakeupToolController , bool> onPress;

	public  Transform   targetShieldTrans;



	private  Camera  mUICamera;

	public  GameUIButtonRecordScript      TargetButtonRecord{
		get; set;
	}

	protected override void Start ()
	{
		mTrans = transform;
		mCollider = GetComponent<Collider>();
		// This Start replaces the base one and sets mTrans, mCollider and mRoot itself, because
		// the drag handlers use them.
		mRoot = NGUITools.FindInParents<UIRoot>(mParent);
		selfUISprite = transform.GetComponent<UISprite>();
		mUICamera = transform.GetComponentInParent<Camera>();

		targetShieldTrans.GetComponent<BoxCollider>().size = new Vector3(180f, 250f, 0f); 
		
	}

	protected void  OnPress(bool isPressed){


		if(isPressed){
			mTrans.localEulerAngles = TargetButtonRecord.targetLocalEulr;
			SetTransPosition();
		}else{
			mTrans.localPosition = new Vector3(-480f, 130f , 0f);
			mTrans.localEulerAngles = Vector3.zero;
		}


		if(onPress!=null){
			onPress(this , isPressed);
		}
	}

	protected override void StartDragging (){
		if(onDragStart!=null){
			onDragStart(this);
		}
		base.StartDragging ();
	}

	protected override void OnDragDropStart ()
	{
		targetShieldTrans.GetComponent<Collider>().enabled = true;
		base.OnDragDropStart ();
	}

	/// <summary>
	/// Base is not called, so the tool follows the touch point rather than adding up drag deltas.
	/// </summary>
	protected  override  void  OnDragDropMove( Vector2 delta){
		SetTransPosition();

		if(onDragUpdate!=null){
			onDragUpdate(this);
		}
	}



	protected override void OnDragDropEnd ()
	{
		mCollider.enabled = true;
		targetShieldTrans.GetComponent<Collider>().enabled = false;
		base.OnDragDropEnd ();

		if(onDragEnd!=null){
			onDragEnd(this);
		}

	}

	public void  ResetSelfStatus(){
		transform.localPosition = Vector3.up * 130f;
		selfUISprite.atlas = null;
	}


	private  void   SetTransPosition(){


		mTrans.position = mUICamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
		// The tool is first placed at the touch point in world space. TransformPoint then reads
		// targetOffSetPos in the tool's own local space, so the offset follows the rotation that
		// OnPress set beforehand.
		mTrans.position = mTrans.TransformPoint(TargetButtonRecord.targetOffSetPos);



	}

}
