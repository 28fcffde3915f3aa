/*
 * Asset holding the palettes a VIP upsell popup may use; GetRandomPalette picks one with equal
 * odds and needs at least one entry.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "VIPUpsellAssets", menuName = "VIPUpsell/Assets", order = 1)]
public class VIPUpsellAssets : ScriptableObject {
    public VIPUpsellPopup.Palette[] possiblePalettes;

     public VIPUpsellPopup.Palette GetRandomPalette() {
        return possiblePalettes[Random.Range(0, possiblePalettes.Length)];
    }

}
