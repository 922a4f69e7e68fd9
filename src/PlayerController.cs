/*
 * Moves a CharacterController character relative to the main camera's facing and drives its
 * animator. Each frame Update reads three input axes, applies gravity while airborne and clamps
 * position to a square. It also picks an animator controller by camera state and shows one of four
 * direction objects. Holding Run with forward input runs; with Run released, input walks and turns
 * the body.
 */
using UnityEngine;
using ThirdPersonCameraWithLockOn; 
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{
	public float moveSpeed ;
	public float rotateSpeed;
	public AudioClip footSounds;
	public static bool firstPersonOK;
	public bool walkOK;//移動しているかどうか
	private bool stopPlace;//立ち止まっているかどうか
	public RuntimeAnimatorController animC1;
	public RuntimeAnimatorController animC2;
	// プレイヤーのオブジェクトを入れる
	private GameObject player;
	private float h;                    // 横入力(h)の保存
	private float v;                    // 縦入力(v)の保存
	private float r;                    // 横入力(r)の保存
	private float e;
	private GameObject freeCam1;		//フリーカメラ(一人称視点)
	private Transform camPos;
	private Vector3 Camforward;			//カメラの前方
	/// <summary>
	/// The velocity passed to controller.Move; its y part carries accumulated gravity between
	/// frames.
	/// </summary>
	private Vector3 ido;
	/// <summary>
	/// Horizontal walk vector used only for facing; it keeps its last value when no walk input
	/// arrives.
	/// </summary>
	private Vector3 ido2;
	private Animator anim;
	private CharacterController controller;
	private float gravity = 50f;
	private AudioSource audioSource;
	public GameObject front,back,left,right;
	private bool buttonOnce; //ボタン制限
	private ThirdPersonCameraWithLockOn.ThirdPersonCamera thirdC;//一人称カメラ読み込み
	private bool lockOnTarget;
	private ThirdPersonCameraWithLockOn.ThirdPersonCamera.CamStates camstate;
	private bool gameStart;//ゲーム開始
	private float water; //プレイヤーの浸水処理
	private GameObject lockTarget; //ターゲット
	private bool battleBegin; // バトル開始
	private GameObject battleCamera;
	private bool runOK;//走っているかどうか
	private bool dataOn;
	private bool onPanel;
	private GameObject gameManager;
	private bool eatMush;
	/// <summary>
	/// Requires a MainCamera-tagged object, since camPos and thirdC are read from it.
	/// </summary>
	void Awake()
	{	
		battleCamera = GameObject.Find ("BattleCamera");
		player = GameObject.FindGameObjectWithTag ("Player");
		controller = GetComponent<CharacterController>();
		freeCam1 = GameObject.FindGameObjectWithTag ("MainCamera");
		anim = GetComponent<Animator> ();
		freeCam1.SetActive (true);
		camPos = freeCam1.transform;
		ido = Vector3.zero;
		controller.Move(ido * Time.deltaTime);
		audioSource = GetComponent<AudioSource> ();
		thirdC = freeCam1.GetComponent<ThirdPersonCameraWithLockOn.ThirdPersonCamera> ();//チラつき防止用
	}
	void Start ()
	{
	}
	public bool InRunning(){
		return runOK;
	}
	void Update()
	{
		h = Input.GetAxisRaw("Horizontal");
		v = Input.GetAxisRaw("Vertical");
		r = Input.GetAxisRaw("Horizontal2");
		firstPersonOK = true;
		// Gravity builds up in ido.y only while airborne; walking and standing keep it. On the
		// ground it is cleared and the Rigidbody is made kinematic so it does not fight the
		// controller.
		if (!controller.isGrounded) {
			ido.y -= gravity * Time.deltaTime;
			controller.Move (ido * Time.deltaTime);
		} else {
			ido.y = 0f;
			this.gameObject.GetComponent<Rigidbody> ().isKinematic = true;
		}
		// Keeps x and z within -1000 to 1000; y is left free.
		Vector3 pos = transform.position;
		pos.x = Mathf.Clamp(pos.x, -1000f, 1000f);
		pos.z = Mathf.Clamp(pos.z, -1000f, 1000f);
		transform.position = pos;
		camstate=thirdC.CamS ();
		lockTarget=thirdC.LockTarget ();
		if (camstate == ThirdPersonCamera.CamStates.FirstPerson) {
			anim.runtimeAnimatorController = animC1;
		} else {
			anim.runtimeAnimatorController = animC2;
		}
		front.SetActive (false);
		back.SetActive (false);
		left.SetActive (false);
		right.SetActive (false);
		// With no input both axes are 0, so front is shown. Equal magnitudes fall to the
		// forward/back branch.
		if ( Mathf.Abs (h)>Mathf.Abs (v) ) { //左右
			if (h > 0) {
				right.SetActive (true);
			} else {
				left.SetActive (true);
			}
		} else { //前後
			if (v > 0) {
				back.SetActive (true);
			} else {
				front.SetActive (true);
			}
		}
		// Running needs Run pressed and forward input above 0.5. It moves 5 units a second per
		// full axis whatever moveSpeed says, and y is one frame of gravity, not ido's stored
		// value.
		if (Input.GetAxisRaw ("Run") > 0.0f && v>0.5f) { 
			if (eatMush) {
				return;
			}
			runOK = true;
			anim.SetFloat ("Direction_X", h);
			anim.SetBool ("Run", true);
			moveSpeed = 1f;
			Camforward = Vector3.Scale (camPos.forward, new Vector3 (1, 0, 1)).normalized;
			ido = v * Camforward * 5f+ h * camPos.right * 5f;
			ido.y -= gravity * Time.deltaTime;
			transform.rotation = Quaternion.LookRotation (ido + new Vector3 (0, 0.9f, 0));
			//プレーヤーの移動する向き
			if (controller.enabled) {
				controller.Move (ido * Time.deltaTime);
			}
		} else {
			runOK = false;
			anim.SetBool ("Run", false);
			moveSpeed = 0.5f;
		}
		// Walking needs Run fully released, so Run held with forward input of 0.5 or less moves
		// nothing. Walk speed is 0.05 per axis unit, and ido keeps its vertical part so falling
		// continues.
		if (Input.GetAxisRaw ("Run") == 0) {
			runOK = false;
			if (h != 0 || v != 0) {
				moveSpeed = 0.05f;
				walkOK = true;
				anim.SetFloat ("State", 3f);
				Camforward = Vector3.Scale (camPos.forward, new Vector3 (1, 0, 1)).normalized;
				ido = v * Camforward * moveSpeed  + h * camPos.right * moveSpeed + Vector3.up * ido.y;
				ido2 = v * Camforward * moveSpeed + h * camPos.right * moveSpeed;
				if (controller.enabled) {
					controller.Move (ido * Time.deltaTime);				
				}
				}
			// In first person the body snaps to the walk direction only when moving forward. In
			// third person it slerps toward ido2 at rotateSpeed, even after input stops.
			if (firstPersonOK) {
				if (camstate == ThirdPersonCamera.CamStates.FirstPerson) {
					if (ido2 != Vector3.zero &&v>0 && camstate == ThirdPersonCamera.CamStates.FirstPerson) { // ターゲット設定　なおかつVertが0以上
						transform.rotation = Quaternion.LookRotation (ido2);
					}
					if (ido2 != Vector3.zero &&v>0&& camstate == ThirdPersonCamera.CamStates.FirstPerson&&!battleBegin) { // ターゲット設定　なおかつVertが0以上
						transform.rotation = Quaternion.LookRotation (ido2);
					}
				} else {
					if (ido2 != Vector3.zero) {
						Quaternion targetRot = Quaternion.LookRotation (ido2);
						transform.rotation = Quaternion.Slerp (transform.rotation, targetRot, Time.deltaTime * rotateSpeed);
					}
				}
			}
		}
		// Zero2 drops horizontal velocity but keeps ido.y for gravity.
		if (h == 0 && v == 0) {
			stopPlace = true;
			Zero2 ();
		} else {
			stopPlace = false;
		}
	}
	public bool StopOK(){ //立ち止まっているかどうか様々な条件で受け渡す
		return stopPlace;
	}
	public bool RunOK(){
		return runOK;
	}
	void ButtonDelay(){ //ボタン制限
		buttonOnce=false;
	}
	/// <summary>
	/// Plays from a temporary source at the character's position; FootP2 uses the attached source
	/// and leaves its volume at 0.8.
	/// </summary>
	public void FootP(){ //足音
		AudioSource.PlayClipAtPoint (footSounds, transform.position,0.7f);
	}
	public void FootP2(){ //足音2
		audioSource.volume = 0.7f;
		audioSource.PlayOneShot (footSounds);
		audioSource.volume = 0.8f;
	}
	/// <summary>
	/// Unlike Zero2, this also clears vertical velocity, flattens rotation to yaw and resets Walk
	/// and WalkB.
	/// </summary>
	public void Zero()
	{
		//x軸とz軸を0
		transform.rotation = Quaternion.Euler(0, transform.localEulerAngles.y, 0);
		ido = Vector3.zero;
		walkOK = false;
		anim.SetFloat ("Walk", 0f);
		anim.SetFloat ("WalkB", 0f);

	}
	public void Zero2()
	{
		ido = Vector3.up * ido.y;
		walkOK = false;
		if (this.gameObject.tag == "Player") {
			anim.SetFloat("Direction_X", 0f);
			anim.SetFloat("Direction_Y", 0f);
		}
	}
}
