/*
 * Handles a player car's collision response on top of a controller that it drives each frame.
 * Awake wires the transform, rigidbody and controller together. Update and FixedUpdate forward to
 * the controller only while the game is ready and unpaused. Hitting a roadside turns the car
 * toward the wall line and slows it, and hitting another car pushes it sideways away from that
 * car. Either hit ends a drift, resets safe-driving time and adds a maintenance penalty; flags and
 * counters set during contact are cleared in OnCollisionExit.
 */
using UnityEngine;

public class XPlayerCar : XCar 
{
		

	/// <summary>
	/// Runs in Awake so the controller has its back-reference to this car before any Start or
	/// update calls it.
	/// </summary>
	private	void	Awake(){
		trans = transform;
		rigid = trans.GetComponent<Rigidbody>();
		carEngine = trans.GetComponent<XCarController>();
		carEngine.car = this;
	}
	
	private	void	Start()
	{
		// Falls back to the singleton, which XRoadSystem sets in its own Awake; for objects
		// present at scene load, every Awake runs before any Start.
		if ( roadSystem == null ) {
			roadSystem = XRoadSystem.instance;
		}

	}

	void	Update () 
	{
		// The controller's per-frame and physics steps are called by hand here, so pausing or a
		// not-ready game freezes the car's driving logic.
		if ( GameUI.gamePause || GameUI.isReady == false ) {
			return;	
		}

		carEngine.Update();
		
	}
	
	private	void	FixedUpdate () 
	{
		if ( GameUI.gamePause || GameUI.isReady == false ) {
			return;	
		}

		carEngine.FixedUpdate();	
		
	}
	
	private	void	OnCollisionEnter (Collision colInfo) 
	{
		
		// Unity still sends collision callbacks to disabled components, so this check is what
		// makes disabling the script stop the response.
		if ( this.enabled == false ) {
			return;	
		}
		

		if ( colInfo.gameObject.CompareTag ("RoadSide" ) ) {

			// Frees all rigidbody constraints for a wall hit, unlike the car-hit branch below,
			// which freezes Y position and Y rotation.
			rigid.constraints = RigidbodyConstraints.None;
			hittedRoadSide = true;

			// Crossing the inward wall normal with up gives a horizontal line along the wall;
			// comparing its unsigned angle to forward and backward picks the nearer way along it.
			Vector3 reflectVelocity = -colInfo.contacts [0].normal;
			Vector3 reflectTargetVec = Vector3.Cross(reflectVelocity,Vector3.up);
			
			float angleWithForward = Vector3.Angle (reflectTargetVec,trans.forward);
			float angleWithBackward = Vector3.Angle (-reflectTargetVec,trans.forward);
			
			// Turns by 20% of the smaller angle, e.g. 30° off the wall line gives a 6° turn, so
			// repeated hits ease the car parallel to the wall.
			if ( angleWithForward < angleWithBackward ) {
				trans.Rotate(Vector3.up,-angleWithForward * 0.2f,Space.Self);
			}else {
				trans.Rotate(Vector3.up,angleWithBackward * 0.2f,Space.Self);
			}
			
			// Moves 80% of the way toward the new facing, so the running direction still keeps a
			// little of the old heading.
			carEngine.runningForward = Vector3.Lerp( carEngine.runningForward,trans.forward,0.8f );

			// Speed is rebuilt from the controller's speed along the running direction and scaled
			// by the base class's roadside reduction, not reflected from the old velocity.
			rigid.velocity = carEngine.currentSpeed * carEngine.runningForward * HIT_ROAD_SIDE_REDUCE;
			
			carEngine.safeDriveTime = 0;


			if ( carEngine.impactSound != null ) {
				carEngine.impactSound.Play();
			}

			// The penalty grows by 0.1 per impact only while the level is still running.
			if ( GameUI.levelComplete == false ) {
				GameUI.instance.reduceMaintainNum += 0.1f;	
			}


			// A crash during a drift ends it, storing the current car angle as the drift-over
			// angle.
			if ( carEngine.state == XCarController.CarState.Drift ) {
				carEngine.SetState(XCarController.CarState.DriftOver);
				carEngine.driftOverAngle = carEngine.carAngle;
			}
				
			rigid.angularVelocity = Vector3.zero;
			
			fixLocalEulerAngle();
			carEngine.fixRigidVelocityY();

		}
		
		// hit Other Race car
		else	if (  colInfo.gameObject.layer == carEngine.carNormalLayer ) {

			// These constraints stay in place until OnCollisionExit sets them back to none.
			rigid.constraints = (RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationY);
			hittedCar = true;
			
			rigid.angularVelocity = Vector3.zero;
			
			Vector3 newVel = rigid.velocity;
			// The signs of the two dot products place the other car's centre in one of four
			// quadrants around this car; a dot of exactly zero counts as behind or left.
			bool isCarInFront = Vector3.Dot( trans.forward, colInfo.transform.position - trans.position )>0;
			bool isCarRight = Vector3.Dot( trans.right, colInfo.transform.position - trans.position )>0;

			// Each case pushes away from the other car: front-right pushes back and left,
			// front-left back and right, behind-right mostly left, behind-left mostly right, with
			// a small forward part.
			if ( isCarInFront ) {
				if ( isCarRight ) {
					newVel = carEngine.currentSpeed * carEngine.runningForward - HIT_CAR_FIX_FORCE * (trans.forward + trans.right)*2; ;
				}else {
					newVel = carEngine.currentSpeed * carEngine.runningForward - HIT_CAR_FIX_FORCE * (trans.forward - trans.right)*2; ;
				}
			}
			else {
				if ( isCarRight ) {
					newVel = carEngine.currentSpeed * carEngine.runningForward - HIT_CAR_FIX_FORCE * (trans.right*2 - trans.forward*0.5f); ;
				}else {
					newVel = carEngine.currentSpeed * carEngine.runningForward + HIT_CAR_FIX_FORCE * (trans.right*2 + trans.forward*0.5f); ;
				}
			}
			rigid.velocity = newVel;
			// Feeding the new speed back into the controller lets the push change the speed it
			// uses on later steps.
			carEngine.currentSpeed = rigid.velocity.magnitude;
			
			if ( carEngine.state == XCarController.CarState.Drift ) {
				carEngine.SetState(XCarController.CarState.DriftOver);
				carEngine.driftOverAngle = carEngine.carAngle;
			}
				
			carEngine.safeDriveTime = 0;

			if ( carEngine.impactSound != null ) {
				carEngine.impactSound.Play();
			}

			if ( GameUI.levelComplete == false ) {
				GameUI.instance.reduceMaintainNum += 0.1f;	
			}

			fixLocalEulerAngle();

			carEngine.fixRigidVelocityY();

			XCarCamera.instance.shakeCam(new Vector3(0.15f,0.15f,0),0.2f);
		}
		
		
		// The flags persist until OnCollisionExit, so any collision entered while either is set
		// spawns an impact effect at the first contact, facing along the relative velocity.
		if ( hittedCar == true || hittedRoadSide == true ) {
			GameObject effect = Object.Instantiate(XGamePrefabs.instance.fxImpact) as GameObject;
			effect.transform.position = colInfo.contacts[0].point;
			effect.transform.forward = colInfo.relativeVelocity.normalized;

			// This gate allows one voice line until the delayed callback started with 5 clears it.
			if ( carEngine.collisionSoundPlaying == false ) {
				
				carEngine.collisionSoundPlaying = true;
				StartCoroutine(DelayInvoke.start(delegate() {
					carEngine.collisionSoundPlaying = false;
				}
				,5
					));
				
				string audioName = string.Empty;			
				// Range with integers gives 0 to 99: 0–32 and 33–65 pick the first two voices with
				// 33 values each, and 66–99 picks the last with 34.
				int randomIdx = Random.Range(0,100);
				
				if ( randomIdx < 33 ) {
					audioName = XGlobal.GameSound.voice_no_good.ToString();
				}else if ( randomIdx < 66 ) {
					audioName = XGlobal.GameSound.voice_uoh.ToString();
				}else {
					audioName = XGlobal.GameSound.voice_oh_man.ToString();
				}
				
				AudioPlayer.Instance.playSound(audioName);	
				
			}//end if
		}//end if 

	}//end func

   
	
	/// <summary>
	/// Runs on every physics step of an ongoing contact, so its changes compound while the car
	/// grinds along.
	/// </summary>
	private	void	OnCollisionStay (Collision colInfo) {
   		
   		if ( this.enabled == false ) {
			return;	
		}
   		
   		if ( colInfo.gameObject.CompareTag ("RoadSide" ) ) {
   			// In the car's local space, x above 0.5 means the wall touches its right side, and
   			// below -0.5 its left. Steering toward that side is cut to 10% each step, and contacts
   			// near the centre damp neither.
   			Vector3 contactInLocal = trans.InverseTransformPoint(colInfo.contacts[0].point);
   			if ( contactInLocal.x > 0.5f) {
				if ( carEngine.inputSteerR != null ) {
		   			carEngine.inputSteerR.inputValue *= 0.1f;
				}
   			}else if ( contactInLocal.x < -0.5f ) {
				if ( carEngine.inputSteerL != null ) {
		   			carEngine.inputSteerL.inputValue *= 0.1f;
				}
   			}

   			hittedRoadSide = true;
			carEngine.safeDriveTime = 0;
			
			Vector3 reflectVelocity = -colInfo.contacts [0].normal;
			Vector3 reflectTargetVec = Vector3.Cross(reflectVelocity,Vector3.up);
			
			float angleWithForward = Vector3.Angle (reflectTargetVec,trans.forward);
			float angleWithBackward = Vector3.Angle (-reflectTargetVec,trans.forward);
			
			if ( angleWithForward < angleWithBackward ) {
				// Uses a 5% turn per step instead of the 20% on first impact, because this runs on
				// every contact step.
				trans.Rotate(Vector3.up,-angleWithForward * 0.05f,Space.Self);
			}else {
				trans.Rotate(Vector3.up,angleWithBackward * 0.05f,Space.Self);
			}

			carEngine.runningForward = trans.forward;
   			// Redirects the current speed straight along the new facing and reduces it again on
   			// every step of contact.
   			rigid.velocity = carEngine.runningForward * rigid.velocity.magnitude * HIT_ROAD_SIDE_REDUCE;
   			
			checkStayHitRoadSide( colInfo.relativeVelocity.sqrMagnitude );
			
   			
   			rigid.angularVelocity = Vector3.zero;
			

					   			
   			fixLocalEulerAngle();
   			carEngine.fixRigidVelocityY();
		} else			if (  colInfo.gameObject.layer == carEngine.carNormalLayer ) {
   			hittedCar = true;
   			// Counts consecutive stay steps against cars; OnCollisionExit resets it to zero.
   			stayHitCount += 1;
   			

   			// Only when the car also touches a roadside and has been stuck against a car for over
   			// 30 steps does it flash and schedule a reset through DelayInvoke with 1.
   			if ( hittedRoadSide && stayHitCount > 30 ) {
				carEngine.flashCar(true);

				StartCoroutine(DelayInvoke.start(
							delegate() {
					carEngine.resetCar();
				}
							,1
							));
   			}else {
   				carEngine.safeDriveTime = 0;
	   			rigid.angularVelocity = Vector3.zero;
	   			
	   			Vector3 newVel = rigid.velocity;
	   			bool isCarInFront = Vector3.Dot( trans.forward, colInfo.transform.position - trans.position )>0;
	   			bool isCarRight = Vector3.Dot( trans.right, colInfo.transform.position - trans.position )>0;

				if ( isCarInFront ) {
		   			if ( isCarRight ) {
		   				newVel = carEngine.currentSpeed * carEngine.runningForward - HIT_CAR_FIX_FORCE * (trans.forward + trans.right)*2; ;
		   			}else {
		   				newVel = carEngine.currentSpeed * carEngine.runningForward - HIT_CAR_FIX_FORCE * (trans.forward - trans.right)*2; ;
		   			}
		   		}
		   		else {
		   			if ( isCarRight ) {
		   				newVel = carEngine.currentSpeed * carEngine.runningForward - HIT_CAR_FIX_FORCE * (trans.right*2 - trans.forward*0.5f); ;
		   			}else {
		   				newVel = carEngine.currentSpeed * carEngine.runningForward + HIT_CAR_FIX_FORCE * (trans.right*2 + trans.forward*0.5f); ;
		   			}
		   		}
		   		rigid.velocity = newVel;
		   		carEngine.currentSpeed = rigid.velocity.magnitude;

   			} //end if else
   			fixLocalEulerAngle();
   			
   			carEngine.fixRigidVelocityY();
       	}
   		
   		
   	}//end Func
   	
   	/// <summary>
   	/// Leaving a roadside or a car ends any contact state: constraints are freed, and a
   	/// non-drifting car returns to Run.
   	/// </summary>
   	private	void	OnCollisionExit (Collision colInfo) {

   		if ( this.enabled == false ) {
			return;	
		}


   		if ( colInfo.gameObject.CompareTag ("RoadSide" ) || ( colInfo.gameObject.layer == carEngine.carNormalLayer ) ) {

   			rigid.constraints = RigidbodyConstraints.None;
   			
			if ( carEngine.state != XCarController.CarState.Drift && carEngine.state != XCarController.CarState.DriftOver ) {
				carEngine.SetState( XCarController.CarState.Run );	
			}

			Vector3 newVel = rigid.velocity;
			// Sets a small downward vertical speed of -0.5 after contact ends, whatever the
			// vertical speed was.
			newVel.y = - 0.5f;
			rigid.velocity = newVel;

			carEngine.stayHitRoadSideCount = 0;
			hittedCar = false;
			hittedRoadSide = false;
			stayHitCount = 0;

			rigid.angularVelocity = Vector3.zero;
   			fixLocalEulerAngle();
   		}
   	}

}
