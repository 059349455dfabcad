/*
 * Runs one game bubble's life cycle: it sits in the grid as a static bubble, is fired by moving
 * its transform each physics step, mirrors its horizontal direction off walls, and hands contact
 * with grid bubbles or the ceiling to the BubbleManager. Once knocked loose or fired at game end,
 * it becomes a free rigidbody whose bounces off bouncers build up its score. That score is paid
 * out when it pops or lands in a container. SetBubbleState swaps layer, collider radius and sprite
 * depth between the grid and shooting setups.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class Bubble : MonoBehaviour {
	public enum BubbleState{
		Static,
		PreparingToShoot,
		Shooting,
		Loose
	};
	/// <summary>
	/// Serves both as the sphere-cast radius while flying and as the collider radius while
	/// preparing to shoot, against a radius of 1 once static.
	/// </summary>
	public static float bubbleShotCollisionSphereRatio = 0.1f;
	public enum BubbleType{
		Blue,
		Green,
		Red,
		Purple,
		Yellow,
		Stone,
		Fire,
		Rainbow,
		RandomBubble,
		Lightning,
		Infected
	}
	private BubbleManager bubbleManager;
	public BubbleState bubbleState{ get; private set;}
	public tk2dSprite sprite;
	
	private Vector3 shotDirection;
	private float shotSpeed;
	private Collider lastCollidedWall;
	private Vector3 shotOrigin;
	private int wallLayerMask;
	private int staticBubbleLayerMask;
	public BubbleType bubble_type;
	public BubbleType originalBubbleType;
	private int originalSpriteId;
	
	private float sphere_radius = 0.2f;
	public BubbleSpace bubbleSpaceAssigned = null;
	/// <summary>
	/// Goes up in Awake and down in OnDestroy, so it counts the bubbles alive right now, including
	/// copies made by a DoubleBubble bouncer.
	/// </summary>
	public static int bubbleCounter = 0;
	private int scoreMultiplier = 1;
	public bool wasBubblePoppedFromLightning = false;
	
	private int score = 0;
	private int numberOfBounces = 0;

	public int GetBubbleScore(){
		return score;
	}
	
	/// <summary>
	/// Needs scene objects named "BubbleManager" and "Shooter". The type and sprite id are recorded
	/// here so DisinfectBubble can restore them later.
	/// </summary>
	void Awake(){
		bubbleManager = (BubbleManager)GameObject.Find("BubbleManager").GetComponent("BubbleManager");
		sphere_radius = bubbleManager.sphere_radius;
		shotOrigin = GameObject.Find("Shooter").transform.position;
		// Turns a layer index into a one-bit mask, so layer 8 gives 1 << 8 = 256.
		wallLayerMask = 1 << LayerMask.NameToLayer("Wall");
		staticBubbleLayerMask = 1 << LayerMask.NameToLayer("StaticBubbles");
		originalBubbleType = bubble_type;
		originalSpriteId = sprite.spriteId;
		bubbleCounter++;
	}

	void OnDestroy(){
		bubbleCounter--;
	}
	
	void FixedUpdate() {
		if(bubbleState == BubbleState.Shooting){
			// The rigidbody is kinematic while shooting, so the bubble moves only through this
			// manual step.
			transform.position += shotDirection * shotSpeed * Time.deltaTime;
			RaycastHit hit;
			// Casts up to 100 units ahead against grid bubbles, but counts a contact only once the
			// hit lies within one bubble radius. That contact then goes down the same path as a
			// real trigger.
			if(Physics.SphereCast(transform.position, bubbleShotCollisionSphereRatio, shotDirection, out hit, 100f, staticBubbleLayerMask)){
				if(hit.distance < BubbleManager.instance.sphere_radius){
					OnTriggerEnter(hit.collider);
				}
			}
		}
	}
	
	public void SetSize(float radius){
		sphere_radius = radius;
		transform.localScale = new Vector3(radius, radius, radius);
	}

	public void SetBubbleType(BubbleType type){
		bubble_type = type;
	}

	/// <summary>
	/// For Static, the bubble becomes a kinematic, non-trigger collider of radius 1 on the
	/// StaticBubbles layer, and its looping audio stops for Rainbow, Lightning and Fire. For
	/// PreparingToShoot, the Default layer keeps the forward cast from hitting the bubble itself.
	/// </summary>
	public void SetBubbleState(BubbleState state){
		bubbleState = state;
		switch(state){
			case BubbleState.PreparingToShoot:
				sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, 0);
				gameObject.layer = LayerMask.NameToLayer("Default");
				((SphereCollider)collider).radius = bubbleShotCollisionSphereRatio;
				bubbleSpaceAssigned = null;
				break;
			case BubbleState.Static:
				gameObject.layer = LayerMask.NameToLayer("StaticBubbles");
				sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, -0.21f);
				collider.isTrigger = false;
				rigidbody.isKinematic = true;
				shotSpeed = 0;
				shotDirection = Vector3.zero;
				((SphereCollider)collider).radius = 1f;
				bool needsSound = (bubble_type == BubbleType.Rainbow || bubble_type == BubbleType.Lightning || bubble_type == BubbleType.Fire);
				if(needsSound && audio != null){
					audio.Stop();
				}
				break;
		}
	}

	/// <summary>
	/// Works like the one-argument overload, but it also records the grid space the bubble fills,
	/// which LooseBubble later frees. For sound-bearing types it also turns off
	/// PlayMiniclipThroughSoundManager.
	/// </summary>
	public void SetBubbleState(BubbleState state, BubbleSpace bspace){
		bubbleState = state;
		switch(state){
			case BubbleState.PreparingToShoot:
				gameObject.layer = LayerMask.NameToLayer("Default");
				((SphereCollider)collider).radius = bubbleShotCollisionSphereRatio;
				bubbleSpaceAssigned = null;
				sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, 0);
				break;
			case BubbleState.Static:
				bubbleSpaceAssigned = bspace;
				gameObject.layer = LayerMask.NameToLayer("StaticBubbles");
				collider.isTrigger = false;
				rigidbody.isKinematic = true;
				shotSpeed = 0;
				shotDirection = Vector3.zero;
				sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, -0.21f);
				((SphereCollider)collider).radius = 1f;
				bool needsSound = (bubble_type == BubbleType.Rainbow || bubble_type == BubbleType.Lightning || bubble_type == BubbleType.Fire);
				if(needsSound && audio != null){
					audio.Stop();
					gameObject.GetComponent<PlayMiniclipThroughSoundManager>().enabled = false;
				}
				break;
		}
	}

	/// <summary>
	/// The current type goes into originalBubbleType so that DisinfectBubble can restore both the
	/// type and the sprite id saved in Awake.
	/// </summary>
	public void InfectBubble(){
		originalBubbleType = bubble_type;
		bubble_type = BubbleType.Infected;
		sprite.SetSprite("bubbleInfected");
		GameObject g = PoolingSystem.Instance.InstantiateAPS("CFXM2_EnemyDeathGhost");
		g.transform.position = transform.position + new Vector3(0, 0, -0.1f);
		SoundManager.PlaySFX("POP Mouth Darker (mono)");
	}

	public void DisinfectBubble(){
		bubble_type = originalBubbleType;
		sprite.SetSprite(originalSpriteId);
		GameObject g = PoolingSystem.Instance.InstantiateAPS("CFXM2_PickupHeart");
		g.transform.position = transform.position + new Vector3(0, 0, -0.1f);
	}
	
	/// <summary>
	/// Layer and collider are left as they are; setting the state is what makes FixedUpdate start
	/// moving the bubble on the next step.
	/// </summary>
	public void ShootDuringGame(Vector3 direction, float speed){
		rigidbody.detectCollisions = true;
		rigidbody.isKinematic = true;
		shotDirection = direction;
		shotSpeed = speed;
		bubbleState = BubbleState.Shooting;
	}

	/// <summary>
	/// Detaches the bubble and hands it to physics at exactly the given speed along the normalized
	/// direction.
	/// </summary>
	public void ShootOnEndGame(Vector3 direction, float speed){
		StopAllCoroutines();
		gameObject.layer = LayerMask.NameToLayer("LooseBubble");
		sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, -0.21f);
		((SphereCollider)collider).radius = 1;
		transform.parent = null;
		collider.isTrigger = false;
		rigidbody.detectCollisions = true;
		rigidbody.isKinematic = false;
		rigidbody.velocity = direction.normalized * speed;
	}
	
	/// <summary>
	/// The horizontal kick is (Random.value - 0.5) * 6, which falls in -3 to 3; a value of 0.9
	/// gives 2.4. The type count is decremented and the grid space is freed so it can be filled
	/// again.
	/// </summary>
	public void LooseBubble(){
		StopAllCoroutines();
		transform.parent = null;
		collider.isTrigger = false;
		gameObject.layer = LayerMask.NameToLayer("LooseBubble");
		rigidbody.detectCollisions = true;
		rigidbody.isKinematic = false;
		rigidbody.velocity = new Vector3((Random.value - 0.5f) * 6, 0f, 0f);
		rigidbody.WakeUp();
		BubbleManager.DecrementBubbleTypeCount(bubble_type);
		sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, -0.21f);
		if(bubbleSpaceAssigned != null){
			bubbleSpaceAssigned.FreeSpace();
		}
		bubbleSpaceAssigned = null;
	}
	
	public void AddScore(int points){
		score += points;
	}
	
	public int GetScoreMultiplier(){
		return scoreMultiplier;
	}

	/// <summary>
	/// Score is credited at once. The collider is turned off so nothing hits the bubble during the
	/// fade.
	/// </summary>
	public void PopAndDestroyBubble(){
		CurrentLevelManager.Instance.AddScore(score);
		collider.enabled = false;
		gameObject.layer = LayerMask.NameToLayer("Default");

		StartCoroutine(PopBubbleAnimationAndDestroy());
	}

	/// <summary>
	/// The alpha fade and the destroy both use popTime, so the object is removed just as it becomes
	/// invisible.
	/// </summary>
	IEnumerator PopBubbleAnimationAndDestroy () {
		float popTime = 0.2f;
		HOTween.To(sprite, popTime, new TweenParms().Prop("color", new Color(1, 1, 1, 0)));
		GameObject sc = PoolingSystem.Instance.InstantiateAPS(CurrentLevelManager.popScoreText.name, transform.position, new Quaternion());
		sc.GetComponent<PopText>().SetPoints(score,transform.position);
			
		GameObject particle = null;	
		if(bubble_type == BubbleType.Fire){
			SoundManager.PlaySFX("BubbleBombExplosion");
			particle = PoolingSystem.Instance.InstantiateAPS("CFXM_Explosion+Text");
			particle.transform.position = transform.position;
			particle.transform.parent = BubbleManager.instance.transform;
		}else if(bubble_type != BubbleType.Fire && !wasBubblePoppedFromLightning){
			// The integer Random.Range excludes its upper bound, so this plays one of Pop01 to
			// Pop04.
			SoundManager.PlaySFX("Pop0" + Random.Range(1, 5));
			particle = PoolingSystem.Instance.InstantiateAPS("CFXM_Hit_C White");
			particle.transform.position = transform.position;
			particle.transform.parent = BubbleManager.instance.transform;
		}
			
		// A Lightning bubble that was not itself popped by lightning also got the plain pop above,
		// so it spawns both effects.
		if(wasBubblePoppedFromLightning || bubble_type == BubbleType.Lightning){
			if(bubble_type == BubbleType.Lightning){
				SoundManager.PlaySFX("Electricity Zapp");
			}
			particle = PoolingSystem.Instance.InstantiateAPS("CFXM_ElectricityBolt+Text");
			particle.transform.position = transform.position;
		}
		
		yield return new WaitForSeconds(popTime);
		Destroy(gameObject);
	}
	
	public void IncrementBounceNumber(){
		numberOfBounces++;
	}
	
	/// <summary>
	/// Pays the bubble's bounce score plus the container bonus, so 150 bounce points in a score500
	/// container adds 650. A container type outside the switch adds nothing, but the bubble is
	/// still destroyed.
	/// </summary>
	public void DestroyLooseBubbleOnContainer(ContainerScore.ContainerType containerType){
		SoundManager.PlaySFX("BubbleInVase");
		int bonusScore = 0;
		switch(containerType){
			case ContainerScore.ContainerType.score100:
				bonusScore = 100;
				CurrentLevelManager.Instance.AddScore(score + bonusScore);
			break;
			case ContainerScore.ContainerType.score500:
				bonusScore = 500;
				CurrentLevelManager.Instance.AddScore(score + bonusScore);
			break;
			case ContainerScore.ContainerType.score1000:
				bonusScore = 1000;
				CurrentLevelManager.Instance.AddScore(score + bonusScore);
				break;
		}
		
		Destroy(this.gameObject);
	}

	void OnCollisionExit(Collision collision){
		if(collision.collider.gameObject.layer == LayerMask.NameToLayer("Bouncer")){
			Bouncer bouncer = collision.collider.gameObject.GetComponent<Bouncer>();
			
			if(bouncer  != null){
				// The count goes up before scoring. Normal bouncers give 25 for the first bounce,
				// 50 for the second and 100 from the third on; bonusScore2x doubles these to 50,
				// 100 and 200.
				numberOfBounces++;
				if(bouncer.bouncerType == Bouncer.BouncerType.Normal){
					if(numberOfBounces > 2){
						score += 100;
					}else{
						score += 25 * numberOfBounces;
					}
				}else if(bouncer.bouncerType == Bouncer.BouncerType.bonusScore2x){
					if(numberOfBounces > 2){
						score += 200;
					}else{
						score += 50 * numberOfBounces;
					}
				}else if(bouncer.bouncerType == Bouncer.BouncerType.DoubleBubble){
					// The copy's x and y velocity are each scaled by a random factor between 0.8
					// and 1.1.
					GameObject g = (GameObject)Instantiate(gameObject);
					g.rigidbody.velocity = new Vector3(rigidbody.velocity.x * Random.Range(0.8f, 1.1f), rigidbody.velocity.y * Random.Range(0.8f, 1.1f), rigidbody.velocity.z);
					bouncer.IncrementDoubledBubbledCount();
				}
				// Bounces 1 to 9 pick "Combo Sound 01" to "Combo Sound 09"; ten or more reuse
				// "Combo Sound 10".
				if(numberOfBounces < 10){
					SoundManager.PlaySFX("Combo Sound 0" + numberOfBounces.ToString());
				}else{
					SoundManager.PlaySFX("Combo Sound 10");
				}
			}
		}else if(collision.collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
		{
			//bubble bounce.
			SoundManager.PlaySFX("WallHit");
			PoolingSystem.Instance.InstantiateAPS("CFXM_SmokePuffs", collision.collider.ClosestPointOnBounds(this.transform.position), new Quaternion(0, 0, 0, 0));
		}else{
			SoundManager.PlaySFX("WallHit");
			PoolingSystem.Instance.InstantiateAPS("CFXM_SmokePuffs", collision.collider.ClosestPointOnBounds(this.transform.position), new Quaternion(0, 0, 0, 0));
		}
	}

	/// <summary>
	/// Grid bubbles and the ceiling end the flight through the manager; walls reflect the shot.
	/// </summary>
	void OnTriggerEnter(Collider other) {	
		if(this.bubbleState == BubbleState.Shooting && 
		   (other.gameObject.layer == LayerMask.NameToLayer("StaticBubbles") || 
		    other.gameObject.layer == LayerMask.NameToLayer("Ceiling"))){
			bubbleManager.CollideBubble(other.gameObject, this.gameObject);
		}else if (this.bubbleState == BubbleState.Shooting && other.gameObject.layer == LayerMask.NameToLayer("Wall") && other != lastCollidedWall) {
			PoolingSystem.Instance.InstantiateAPS("CFXM_SmokePuffs", other.ClosestPointOnBounds(this.transform.position), new Quaternion(0, 0, 0, 0));
			SoundManager.PlaySFX("WallHit");
			lastCollidedWall = other;
			RaycastHit hit;
			// Instead of using the contact point, this recasts from the last origin, two units
			// along the path, and snaps the bubble to the wall hit. That hit becomes the next
			// origin, and mirroring x turns (0.6, 0.8) into (-0.6, 0.8).
			Physics.SphereCast(shotOrigin + shotDirection * 2, bubbleShotCollisionSphereRatio, shotDirection, out hit, 100f, wallLayerMask);
			transform.position = hit.point;
			shotOrigin = hit.point;
			shotDirection.x = -shotDirection.x;
		}
	}
}
