/*
 * On its first Update, shows the channel for the theme of the day after Globals.lastClickedDay. It
 * finds the channel whose name matches the theme prefix and builds a 32-frame loop: frames 0 to 19
 * show the channel image and frames 20 to 31 show tomorrowSprite. It then starts that animation
 * and the player's animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Tv : MonoBehaviour {
    [Serializable]
    public class Channel {
        /**
         * name is a theme prefix, i.e.  swamp
         **/

        public string name;
        public Sprite image;
    }

    public List<Tv.Channel> channels;

    public SpriteRenderer screen;
    public Sprite tomorrowSprite;

    public Sprite[] offAnim;

    public AnimatedElement anim;
    public SpriteRenderer flicker;
    public SpriteRenderer playerRenderer;

    private bool initialised = false;

	public Tv() {
	}

    private void Init() {

        DateTime selectedDate = Globals.lastClickedDay;
        selectedDate = selectedDate.AddDays(1);

        Level.Theme theme = Level.instance.CalculateTheme(selectedDate);
        string themePrefix = Level.instance.GetThemePrefix(theme);
        int channelIndex = 0;

        // If no channel name matches, channelIndex stays 0 and the first channel is used, so the
        // list must have at least one entry.
        for(int i = 0; i < channels.Count; i++) {
            if(channels[i].name == themePrefix) {
                channelIndex = i;
                break;
            }
        }

        Channel channel = channels[channelIndex];

        Sprite[] animationSprites = new Sprite[32];

        for(int i = 0; i < animationSprites.Length; i++) {
            if (i < 20)
            {
                animationSprites[i] = channel.image;
            }
            else {
                animationSprites[i] = tomorrowSprite;
            }
        }

        anim.animationSprites.Clear();
        anim.animationSprites.AddRange(animationSprites);
        anim.init(animationSprites, anim.animationFPS, true);
        anim.start();
        playerRenderer.GetComponent<AnimatedElement>().start();
    }

	// Update is called once per frame
	void Update () {
        // The flag makes Init run exactly once.
        if(!initialised) {
            initialised = true;
            Init();
        }
    }
}
