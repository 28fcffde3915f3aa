/*
 * At Start, creates VIP upsell popups from prefabs as children of this object, plus a separate
 * info popup, and tracks the one popup currently showing. ShowPopup either picks a random popup or
 * looks one up by type, and ShowInfo shows the info popup. Each show is paired with
 * VIPUpsellAds.ShowUpsell and each close with CloseUpsell.
 */
using System.Collections.Generic;
using UnityEngine;

public class VIPUpsellManager : MonoBehaviour
{
    public enum ShowMode
    {
        RANDOM,
        NONE
    }

    public ShowMode upsellShowMode;

    [SerializeField]
    public GameObject vipUpsellInfoPrefab;

    [SerializeField]
    public GameObject[] allVIPUpsellPrefabs;

    VIPUpsellPopup vipUpsellInfo;

    /// <summary>
    /// Holds only the prefab popups; the info popup is kept apart in vipUpsellInfo.
    /// </summary>
    private List<VIPUpsellPopup> allVIPUpsellPopups = new List<VIPUpsellPopup>();
    /// <summary>
    /// Null when nothing is showing; ShowUpsell sets it and ClosingPopup clears it.
    /// </summary>
    private VIPUpsellPopup currentVIPUpsellPopup;

    private void Start()
    {
        InstantiatePopups();
        InstantiateInfo();
    }

    #region Initialize
    private void InstantiatePopups()
    {
        for (int i = 0; i < allVIPUpsellPrefabs.Length; i++)
        {
            GameObject prefab = Instantiate(allVIPUpsellPrefabs[i]);
            prefab.transform.SetParent(gameObject.transform);
            VIPUpsellPopup vipUpsellPopup = prefab.GetComponent<VIPUpsellPopup>();
            // AddPopup registers the popup in the list and calls its Init.
            AddPopup(vipUpsellPopup);
        }
    }

    private void InstantiateInfo()
    {
        GameObject prefab = Instantiate(vipUpsellInfoPrefab);
        prefab.transform.SetParent(gameObject.transform);
        vipUpsellInfo = prefab.GetComponent<VIPUpsellPopup>();
        vipUpsellInfo.Init();
    }

    private void AddPopup(VIPUpsellPopup vipUpsellPopup)
    {
        allVIPUpsellPopups.Add(vipUpsellPopup);
        vipUpsellPopup.Init();
    }
    #endregion

    #region Logic

    private VIPUpsellPopup GetVIPUpsellPopup()
    {
        switch (upsellShowMode)
        {
            case ShowMode.RANDOM:
            default:
                break;
        }

        // The switch above has no effect, so every mode picks a random popup; the list must not be
        // empty.
        return allVIPUpsellPopups[Random.Range(0, allVIPUpsellPopups.Count)];
    }

    private VIPUpsellPopup GetVIPUpsellPopupWithType(VIPUpsellAds.Type upsellType)
    {
        // INFO resolves to the info popup. Any other type returns the first list entry with that
        // type, or null if there is none.
        if (upsellType.Equals(VIPUpsellAds.Type.INFO))
        {
            return vipUpsellInfo;
        }

        for (int i = 0; i < allVIPUpsellPopups.Count; i++)
        {
            if (allVIPUpsellPopups[i].upsellType.Equals(upsellType))
            {
                return allVIPUpsellPopups[i];
            }
        }

        return null;
    }

    public void ShowPopup()
    {
        VIPUpsellPopup nextPopup = GetVIPUpsellPopup();
        // If the random pick is the popup already showing, nothing is closed or reopened.
        if (currentVIPUpsellPopup == nextPopup)
        {
            return;
        }
        if (currentVIPUpsellPopup != null)
        {
            // Passes false for shouldCloseIntermission because another popup is shown right after.
            ClosingPopup(false);
        }
        ShowUpsell(nextPopup);
    }

    public void ShowPopup(VIPUpsellAds.Type upsellType)
    {
        // Unlike the other show methods, this one does not close a popup that is already showing.
        ShowUpsell(GetVIPUpsellPopupWithType(upsellType));
    }

    public void ShowInfo()
    {
        if (currentVIPUpsellPopup == vipUpsellInfo)
        {
            return;
        }
        if (currentVIPUpsellPopup != null)
        {
            ClosingPopup(false);
        }
        ShowUpsell(vipUpsellInfo);
    }

    public void ClosingPopup(bool shouldCloseIntermission = true)
    {
        VIPUpsellAds.CloseUpsell();
        // Requires a popup to be showing.
        currentVIPUpsellPopup.Hide(shouldCloseIntermission);
        currentVIPUpsellPopup = null;
    }

    private void ShowUpsell(VIPUpsellPopup upsell)
    {
        VIPUpsellAds.ShowUpsell();
        currentVIPUpsellPopup = upsell;
        currentVIPUpsellPopup.Show();
    }
    #endregion

    public bool IsAnyVIPUpsellActive()
    {
        for (int i = 0; i < allVIPUpsellPopups.Count; i++)
        {

            // Checks only the prefab popups, not the info popup.
            if (allVIPUpsellPopups[i].gameObject.activeSelf)
            {
                return true;
            }
        }

        return false;
    }
}
