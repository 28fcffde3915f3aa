using UnityEngine;

public class FallingOffAnimation : MonoBehaviour
{
		protected SpriteRenderer	sr;
		protected FrameAnimation	anim = new FrameAnimation();
		public Sprite[]				animSprites;
		public int					animFPS;
		public bool					repeat;

		// Use this for initialization
		void	Start()
		{
		sr = GetComponent<SpriteRenderer>();
		anim.Init(animSprites, animFPS, repeat);
		}

		// Update is called once per frame
		void	Update()
		{
		anim.UpdateAnimation(sr);

		// Objects below world y = -200 are destroyed rather than pooled.
		if (transform.position.y < -200 )
		{
			Destroy(gameObject);
		}
		}
}
