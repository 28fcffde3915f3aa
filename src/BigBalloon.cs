/*
 * Runs a looping six-step cannon volley. Each FireN loads its own sprite set into Cannons at
 * cannonFireFPS, starts it, and schedules the next step ShootTime seconds later, with Fire6 going
 * back to Fire1. Steps 1, 3 and 5 also start explosions, so with a ShootTime of 1 the full cycle
 * repeats every 6 seconds.
 */
using UnityEngine;

public class BigBalloon : MonoBehaviour
{
	public AnimatedElement Cannons;
	public Sprite[] cannonFire1Sprites;
	public Sprite[] cannonFire2Sprites;
	public Sprite[] cannonFire3Sprites;
	public Sprite[] cannonFire4Sprites;
	public Sprite[] cannonFire5Sprites;
	public Sprite[] cannonFire6Sprites;
	
	public float ShootTime = 1.0f;
	
	public AnimatedElement Explosion1;
	public AnimatedElement Explosion2;
	public AnimatedElement Explosion3;
	public AnimatedElement Explosion4;
	public AnimatedElement Explosion5;

	public int cannonFireFPS = 20;
	
	// Start is called before the first frame update
	void Start()
    {
		// Nothing fires until ShootTime seconds after Start; this first Invoke is the only entry
		// into the chain.
		Invoke("Fire1", ShootTime);
    }
	
	void Fire1()
	{
		Explode3();
		Cannons.init(cannonFire1Sprites, cannonFireFPS, false);
		Cannons.start();
		Invoke("Fire2", ShootTime);
	}
	
	void Fire2()
	{
		Cannons.init(cannonFire2Sprites, cannonFireFPS, false);
		Cannons.start();
		Invoke("Fire3", ShootTime);
	}
	
	void Fire3()
	{
		Explode1();
		Cannons.init(cannonFire3Sprites, cannonFireFPS, false);
		Cannons.start();
		Invoke("Fire4", ShootTime);
	}
	
	void Fire4()
	{
		Cannons.init(cannonFire4Sprites, cannonFireFPS, false);
		Cannons.start();
		Invoke("Fire5", ShootTime);
	}
	
	void Fire5()
	{
		Explode2();
		Cannons.init(cannonFire5Sprites, cannonFireFPS, false);
		Cannons.start();
		Invoke("Fire6", ShootTime);
	}
	
	void Fire6()
	{
		Cannons.init(cannonFire6Sprites, cannonFireFPS, false);
		Cannons.start();
		// Scheduling Fire1 again closes the loop, so Explode3 runs again at the start of every
		// cycle.
		Invoke("Fire1", ShootTime);
	}
	
	void Explode1()
	{
		Explosion1.start();
		Explosion5.start();
	}
	
	void Explode2()
	{
		Explosion2.start();
		Explosion4.start();
	}
	
	void Explode3()
	{
		Explosion3.start();
	}

    // Update is called once per frame
    void FixedUpdate()
    {
        
    }
}
