using UnityEngine;
using System.Collections;

// Requires there to be an EnemyWalking and an EnemyAnimWalking component.
public class Enrage : MonoBehaviour
{
	public Sprite[] enragedWalkFrames; // The frames to swap for when enraged.
	public int enragedFPS; // The fps of the swapped frames when enraged.

	public ConstantParticles[] enragedParticles; // Smoke and stuff like that.

	/// <summary>
	/// Not read anywhere in this class.
	/// </summary>
	public bool deadlyWhenEnraged = true;

	/// <summary>
	/// Zero or negative means stay enraged until CalmDown is called.
	/// </summary>
	public float enrageTime = -1; // If set, calms down after an amount of time.
	public float enrageSpeed = 20.0f; // The speed this dinosaur will travel at when enraged.

	bool isEnraged;

	/// <summary>
	/// Read once in Start, so calm values set later are not restored.
	/// </summary>
	float calmSpeed; // Will read from the EnemyWalking script at startup.
	Sprite[] calmFrames;
	int calmFPS;

	// Use this for initialization
	void Start()
	{
		calmSpeed = GetComponent<EnemyWalking>().velocity;
		calmFrames = GetComponent<EnemyAnimWalking>().walkingSprites;
		calmFPS = GetComponent<EnemyAnimWalking>().walkingFPS;
	}

	public void GoEnraged() 
	{
		// Repeated calls while already enraged do nothing, so coroutines are not stacked.
		if (!isEnraged)
		{
			SoundManager.instance.playDelayedSound("dino_roar", 1.2f, 0.8f);	
			SoundManager.instance.playDelayedSound("dino_sheen", 1.5f, 0.8f);	
			isEnraged = true;
			// Swap animation frames
			EnemyAnimWalking anim = GetComponent<EnemyAnimWalking>();
			anim.SwapWalkSprites(enragedWalkFrames, enragedFPS);
			// Set speed
			GetComponent<EnemyWalking>().velocity = enrageSpeed;
			// Not stompable while enraged
			GetComponent<EnemyWalking>().stompable = false;

			// Particles start after a 2 s delay, even if CalmDown happened in between.
			StartCoroutine(Smoke());

			if (enrageTime > 0)
				StartCoroutine(Enraged());
		}
	}
	public void CalmDown()
	{
		if (isEnraged)
		{
			isEnraged = false;
			// Re-swap animation frames to calmer versions
			EnemyAnimWalking anim = GetComponent<EnemyAnimWalking>();
			anim.SwapWalkSprites(calmFrames, calmFPS);

			// Set back to calm speed:
			GetComponent<EnemyWalking>().velocity = calmSpeed;

			// Vulnerable when calmed:		
			GetComponent<EnemyWalking>().stompable = true;


			//Deactivate smoke like particles
			for (int i = 0; i < enragedParticles.Length; i++)
			{
				enragedParticles[i].Play(false);
			}
		}
	}
	/// <summary>
	/// If CalmDown runs within those 2 s, the particles still switch on afterwards.
	/// </summary>
	IEnumerator Smoke()
	{
		yield return new WaitForSeconds(2.0f);
		for (int i = 0; i < enragedParticles.Length; i++)
		{
			enragedParticles[i].Play(true);
		}
	}
	IEnumerator Enraged()
	{
		yield return new WaitForSeconds(enrageTime);
		CalmDown();
	}
}
