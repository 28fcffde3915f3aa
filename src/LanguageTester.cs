/*
 * Switches the language when a configured key is pressed, for testing, through a single instance
 * kept across scene loads.
 */
using UnityEngine;

public class LanguageTester : MonoBehaviour
{
    [System.Serializable] public struct InputTest {
        public Languages.Language language;
        public KeyCode keyCode;
    }

    public InputTest[] testInputs;

    static LanguageTester instance;

    void Singleton() {
        // A later copy destroys its own GameObject, leaving the first instance in place.
        if (instance) {
            Destroy(gameObject);
            return;
        }

        instance = this;

        DontDestroyOnLoad(gameObject);
    }

    void ControlInput() {
        // Each pair whose key went down this frame calls ChangeLanguage, in array order.
        for (int i = 0; i < testInputs.Length; i++) {
            if (Input.GetKeyDown(testInputs[i].keyCode))
                Languages.ChangeLanguage(testInputs[i].language);
        }
    }
}
