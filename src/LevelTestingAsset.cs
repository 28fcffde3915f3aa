using System.IO;

using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "LevelTesting", menuName = "Level/Testing", order = 1)]
public class LevelTestingAsset : ScriptableObject {

    private const string DUMMY_DEFINE = "FORCE_REIMPORT_DUMMY";

    private const string normalDefines =
        "-define:FINAL_BUILD\n"
        + "-define:INSTANTIATE_WHOLE_LEVEL\n"
        + "-define:DISPLAY_LEVEL_NAMES\n"
        + "-define:UNITY_5_NITRO\n"
        + "-nowarn:1718";

    private const string singleChunkDefines =
        normalDefines + "\n"
        + "-define:ENFORCE_SELECTED_BACKGROUND\n"
        + "-define:USE_EXTERNAL_XML_FILE_IN_PLAYER\n"
        + "-define:ONLY_GIVEN_ENEMY_IN_LEVEL";

    [OnValueChanged("ChangeTestMode")]
    [Title("Testing Mode")]
    [EnumToggleButtons]
    public Testing.Mode editorTestingMode;

    [ShowIf("IsTestingModeSingleChunk")]
    [OnValueChanged("FindTargetChunkPath")]
    public TextAsset targetTestingChunk;

    [HideInInspector]
    public Testing.Mode currentTestingMode;

    // Only for internal use
    private string targetChunkPath;
    private string targetChunkFullPath;
    
    private bool IsTestingModeNormal()
    {
        return currentTestingMode.Equals(Testing.Mode.NORMAL);
    }

    private bool IsTestingModeSingleChunk()
    {
        return currentTestingMode.Equals(Testing.Mode.SINGLE_CHUNK);
    }

    private void ChangeTestMode()
    {
        ChangeTestMode(editorTestingMode);
    }

    private void ChangeTestMode(Testing.Mode newTestMode)
    {
#if UNITY_EDITOR
        if (newTestMode.Equals(Testing.Mode.NORMAL))
        {
            NewNormalMode();
            return;
        }

        if (newTestMode.Equals(Testing.Mode.SINGLE_CHUNK))
        {
            NewSingleChunkMode();
            return;
        }
#endif
    }

    private void NewNormalMode()
    {
    }

    private void NewSingleChunkMode()
    {
    }

    private void ForceRecompile()
    {
    }

    private void FindTargetChunkPath()
    {
#if UNITY_EDITOR
        string assetPath = Path.GetDirectoryName(UnityEditor.AssetDatabase.GetAssetPath(targetTestingChunk));
        targetChunkPath = UnityEditor.AssetDatabase.GetAssetPath(targetTestingChunk);

        // Set full Path
        targetChunkFullPath = Application.streamingAssetsPath + "/" + assetPath + "/" + targetTestingChunk.name + ".xml";
#endif
    }

    public bool IsTargetPathValid()
    {
        if (string.IsNullOrEmpty(targetChunkPath))
            return false;

        // Misslead in the extension / or it's not an xml file -> BAD !
        if (!targetChunkFullPath.Contains(".xml"))
        {
            return false;
        }
        return true;
    }

    public string GetTargetFullPath()
    {
        return targetChunkFullPath;
    }
}
