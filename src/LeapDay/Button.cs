/*
 * A sprite button driven by Unity's mouse events on its collider. Start hides it unless
 * CanBeDisplayed accepts it; each visibility condition must pass, but an active force-show mode
 * overrides them all. A press shows pressedIcon, leaving shows normalIcon again, and a release
 * flips the toggle state, sets the sprite and invokes myevent unless global or calendar flags
 * block input. Buttons with displaySpecialIfNoAds ignore press, exit and toggle-icon updates while
 * no rewarded ad is ready. It also holds event handlers for sign-in and the achievements screen.
 */
using UnityEngine;
using UnityEngine.Events;
using Sirenix.OdinInspector;

namespace LeapDay {
    public class Button : MonoBehaviour {
        public Sprite normalIcon;
        public Sprite pressedIcon;
        public Sprite specialIcon; //Displayed in replace of normalIcon when not using google play / no ads
        public bool useGreyedOut; //Displays the greyed-out button instead of the other two icons when user isn't connected to google play
        public bool androidOnly;
        public bool iosOnly;
        public bool displaySpecialIfNoAds;

        public UnityEvent myevent;

        public GameObject textPopUpPrefab; //used for button popup text

        public bool lastTouch;

        //for buttons that haven't been updated etc
        public bool touch;
        private SpriteRenderer rend;

        public bool toggle;
        public Sprite toggleIcon;
        private bool toggleDown;

        //prevent buttons being clicked after pause screen or level complete display
        public bool inGameButton;

        public bool worksWithoutCalendarController;

        public bool showOnlyWithPremium;
        public bool showOnlyWithNoPremium;
        public bool showOnCurrentDay; //only shown on the leap day button in the menu
        public bool showAfterLevelCompleted;
        public bool showOnlyWhenSpeedrunEnabled;
        public bool showOnlyWhenCustomLeaderboardEnabled;
        public bool showOnlyWhenDayHaveLeaderboard;
        public bool showOnlyWhenSubscriptionNotActive;

        [Header("Force")]
        public bool forceShowEnabled;

        [ShowIf("forceShowEnabled", true)]
        public ForceShow.Mode forceShowMode;

        public bool ToggleDown {
            get { return toggleDown; }
            set { toggleDown = value; }
        }

        /// <summary>
        /// With iosOnly set, the object is deactivated here without any platform check, so Start
        /// does not run unless it is reactivated later.
        /// </summary>
        void Awake() {
            if (iosOnly) {
                gameObject.SetActive(false);
            }

            rend = GetComponent<SpriteRenderer>();
        }

        void Start() {
            // The special icon is set once here; while no rewarded ad is ready, the other handlers
            // return early and leave it in place.
            if (displaySpecialIfNoAds && !GameServices.IsRewardedReady() && specialIcon != null) {
                //iOS stuff
                rend.sprite = specialIcon;
            }

            if (!CanBeDisplayed()) {
                gameObject.SetActive(false);
            }
        }

        void Update() {
            // Runs every frame; this method never switches back to another icon after the player
            // signs in.
            if (useGreyedOut && !GameServices.IsPlayerSignedIn()) {
                rend.sprite = specialIcon;
            }
        }

        void OnMouseDown() {
            if (Globals.ignoreRegularButtons) {
                return;
            }

            if (displaySpecialIfNoAds && !GameServices.IsRewardedReady()) {
                //iOS stuff
                return;
            }

            // A toggled-down button keeps toggleIcon while pressed.
            if (!toggleDown && rend != null) {
                rend.sprite = pressedIcon;
            }
        }

        void OnMouseUpAsButton() {
            if (Globals.ignoreRegularButtons) {
                return;
            }

            // The haptic pulse fires before every later check, so blocked clicks still vibrate.
            HapticFeedback.Instance.PressButton();

            if (displaySpecialIfNoAds && !GameServices.IsRewardedReady()) {
                //iOS stuff
                return;
            }

            // Only toggle buttons flip; a plain button keeps toggleDown false unless ToggleDown is
            // set from code, so it returns to normalIcon.
            if (toggle) {
                toggleDown = toggleDown ? false : true;
            }

            if (rend != null) {
                if (toggleDown) {
                    rend.sprite = toggleIcon;
                } else {
                    rend.sprite = normalIcon;
                }
            }

            // The toggle state and sprite have already changed by this point, so a click blocked
            // by the popup still flips a toggle.
            if (inGameButton) {
                if (CalendarPopUp.inGamePopupDisplayed) {
                    //in game pop up on, don't call buttons under it
                    return;
                }
            }

            // Skips the CalendarController check; only this path checks myevent for null.
            if (worksWithoutCalendarController && myevent != null) {
                myevent.Invoke();
                return;
            }

            // With no controller the event always fires; with one, it fires only while
            // ignoreButtons is false.
            if (CalendarController.instance == null) {
                myevent.Invoke();
            } else if (!CalendarController.instance.ignoreButtons) {
                myevent.Invoke();
            }            
        }

        void OnMouseExit() {
            if (displaySpecialIfNoAds && !GameServices.IsRewardedReady()) {
                //iOS stuff
                return;
            }

            if (!toggleDown && rend != null) {
                rend.sprite = normalIcon;
            }
        }

        /// <summary>
        /// Brings the sprite back in line after ToggleDown is changed from code.
        /// </summary>
        public void UpdateToggleIcon() {
            if (displaySpecialIfNoAds && !GameServices.IsRewardedReady()) {
                //iOS stuff
                return;
            }

            if (rend != null) {
                if (toggleDown) {
                    rend.sprite = toggleIcon;
                } else {
                    rend.sprite = normalIcon;
                }
            }
        }

        /// <summary>
        /// Plays the back sound, then opens achievements if signed in or starts Google sign-in
        /// otherwise.
        /// </summary>
        public void toggleLevelNames() {
            SoundManager.instance.playSound("menu_back", 0.8f, false);

            if (GameServices.IsPlayerSignedIn()) {
                GameServices.ShowAchievements();
            } else {
                //try to login
                GoogleSignoutListener.signIn();
            }
        }

        /// <summary>
        /// Works as a sign-in and sign-out toggle based on the current sign-in state.
        /// </summary>
        public void CallGoogleLogin() {
            if (GameServices.IsPlayerSignedIn()) {
                GameServices.ForceSignOut();
            } else {
                GoogleSignoutListener.signIn();
            }
        }

        /// <summary>
        /// Returns true when no show flag is set. For example, with showOnlyWithPremium and
        /// showOnlyWithNoPremium both set, no ads state can pass, so the button stays hidden unless
        /// force-show is active.
        /// </summary>
        private bool CanBeDisplayed() {
            if (forceShowEnabled && ForceShow.IsActive(forceShowMode)) {
                //Override normal conditions
                return true;
            }

            if (showOnCurrentDay && !IsCurrentDay()) {
                return false;
            }

            if (showAfterLevelCompleted && !IsLevelCompleted()) {
                return false;
            }

            // Short-circuit evaluation means AdsManager.instance is read only when one of these
            // premium flags is set.
            if (showOnlyWithPremium && !AdsManager.instance.AreAdsRemoved()) {
                return false;
            }

            if (showOnlyWithNoPremium && AdsManager.instance.AreAdsRemoved()) {
                return false;
            }

            if (showOnlyWhenSpeedrunEnabled && !Speedrun.IsEnabled()) {
                return false;
            }

            if (showOnlyWhenCustomLeaderboardEnabled && !SpeedrunLeaderboard.IsEnabled()) {
                return false;
            }

            if (showOnlyWhenDayHaveLeaderboard && !SpeedrunLeaderboard.DoesCurrentDayHaveLeaderboard()) {
                return false;
            }

            if (showOnlyWhenSubscriptionNotActive && PremiumSubscription.IsPrefsSubscriptionActive()) {
                return false;
            }

            return true;
        }

        private bool IsCurrentDay() {
            return Globals.IsThisDateTodays(Globals.lastClickedDay);
        }

        private bool IsLevelCompleted() {
            return Globals.IsThisDateCompleted(Globals.lastClickedDay);
        }
    }
}
