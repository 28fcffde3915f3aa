/*
 * Adjusts a UI Text's font size, anchored position and scale to suit the current language. Start
 * captures the element's own values as a baseline. It then applies the inspector entry for the
 * current language, or the baseline if that language has no entry. The same step runs again on
 * every Languages.onLanguageChange, which is subscribed only while the component is enabled. Any
 * property whose change flag is off falls back to the baseline, so no setting from an earlier
 * language carries over.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using Debug = UnityEngine.Debug;

[RequireComponent(typeof(Text), typeof(RectTransform))]
public class LanguageModify : MonoBehaviour {
    [System.Serializable]
    public struct Modifier {
        //Size
        public bool changeFontSize;
        [ShowIfAttribute("changeFontSize")]
        public int newFontSize;

        //Position
        public bool changePosition;
        [ShowIfAttribute("changePosition")]
        public Vector3 newPosition;

        //Scale
        public bool changeScale;
        [ShowIfAttribute("changeScale")]
        public Vector3 newScale;

        /// <summary>
        /// All three flags are set true, so applying the baseline restores every property. OnEnable
        /// also reads changeFontSize as its sign that the baseline has been captured.
        /// </summary>
        public Modifier(RectTransform _rectTransform, Text _text) {
            this.changeFontSize = this.changePosition = this.changeScale = true;

            this.newFontSize = _text.fontSize;
            this.newPosition = _rectTransform.anchoredPosition;
            this.newScale = _rectTransform.localScale;
        }
    }

    [System.Serializable]
    public struct LanguageModifier {
        public Languages.Language targetLanguage;
        public Modifier modifier;
    }

    public LanguageModifier[] modifiers;

    Dictionary<Languages.Language, Modifier> languageModifiers = new Dictionary<Languages.Language, Modifier>();
    Modifier initialModifier;

    RectTransform rectTransform;
    Text text;

    void OnEnable() {
        Languages.onLanguageChange += LoadLanguageModifiers;
        // The baseline sets every flag once captured; before that, Start applies the layout.
        if (initialModifier.changeFontSize) { LoadLanguageModifiers(Languages.GetCurrentLanguage()); }
    }
    void OnDisable() { Languages.onLanguageChange -= LoadLanguageModifiers; }

    void Awake() {
        rectTransform = GetComponent<RectTransform>();
        text = GetComponent<Text>();
    }

    void Start() {
        LoadInitialModifier();
        LoadLanguageModifiers(Languages.GetCurrentLanguage());
    }

    void InitializeLanguageDictionary() {
        // The lookup is built once, on the first load, so later edits to the modifiers array are
        // not picked up. An empty array leaves it empty, and the loop simply runs again over
        // nothing.
        if (languageModifiers.Count > 0) { return; }

        for (int i = 0; i < modifiers.Length; i++) {
            // For a repeated language the first entry is kept and later ones are logged and
            // skipped.
            if (languageModifiers.ContainsKey(modifiers[i].targetLanguage)) {
                Debug.Log("ERROR! The selected language: " + modifiers[i].targetLanguage + " already has a modifier for this GO: " + name);
                continue;
            }

            languageModifiers.Add(modifiers[i].targetLanguage, modifiers[i].modifier);
        }
    }

    void LoadInitialModifier() { initialModifier = new Modifier(rectTransform, text); }

    void LoadLanguageModifiers(Languages.Language language) {
        InitializeLanguageDictionary();

        if (ShouldModify(language)) {
            Modifier newModifier = languageModifiers[language];
            ApplyModifier(newModifier);
        }
        else { ApplyModifier(initialModifier); }
    }

    void ApplyModifier(Modifier modifier) {
        // Example: with changeScale off, the scale goes back to the captured baseline rather than
        // staying at whatever the previous language set.
        text.fontSize = modifier.changeFontSize ? modifier.newFontSize : initialModifier.newFontSize;        
        rectTransform.anchoredPosition = modifier.changePosition ? modifier.newPosition : initialModifier.newPosition;
        rectTransform.localScale = modifier.changeScale ? modifier.newScale : initialModifier.newScale;
    }

    bool ShouldModify(Languages.Language language) { return languageModifiers.ContainsKey(language); }
}
