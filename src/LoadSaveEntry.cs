/*
 * One row of the load/save slot list. Create builds a slot text, a campaign text and an icon on
 * the scroll-list camera, places them 0.2 apart per row and fills them through Assign. Assign
 * picks one of four icons from the load or save mode and the local or cloud mode, and shows both
 * texts cut to 55 characters.
 */
using UnityEngine;

public class LoadSaveEntry {

    float COL_1 = 0.02f;
    float COL_2 = 0.14f;

    SystemRegistry mReg;
    UnityEngine.GameObject parent;

    int entryIndex;

    ScreenSprite icon;

    FontBasic fontSlotInfo;

    FontBasic fontCampaignInfo;

    float localScale = 1.1f;

    public LoadSaveEntry( SystemRegistry reg, UnityEngine.GameObject _parent)
	{
        this.mReg = reg;
        this.parent = _parent;
    }

    public void Create(int _entryIndex, GameSavesEntry entry, int loadSaveMode, int localCloudMode )
    {
        this.entryIndex = _entryIndex;
        
        fontSlotInfo = mReg.factory.CreateScreenFont(mReg, mReg.game.scrollListCamera.GetComponent<Camera>(), localScale);
        fontSlotInfo.transform.parent = parent.transform;
        fontSlotInfo.SetColorMaterial(MaterialLib.MATERIAL_ORANGE_UPRIGHT);

        fontCampaignInfo = mReg.factory.CreateScreenFont(mReg, mReg.game.scrollListCamera.GetComponent<Camera>(), localScale);
        fontCampaignInfo.transform.parent = parent.transform;

        // Created with the load icon; Assign swaps the material to match the actual mode.
        icon = mReg.factory.CreateScreenSprite(mReg, mReg.game.scrollListCamera.GetComponent<Camera>(),
            1, 1, "icon_load.png", localScale * 1.3f);
        icon.transform.parent = parent.transform;

        // Row 3 starts at 3 * 0.2 = 0.6.
        SetPosition(entryIndex * GetHeight());
        Assign(entry, loadSaveMode, localCloudMode );
    }

    public void SetPosition(float yPos)
    {
        icon.SetPosition(COL_1, yPos + 0.03f, -2f);
        fontSlotInfo.SetPosition(COL_2, yPos + 0.05f, -2f);
        fontCampaignInfo.SetPosition(COL_2, yPos + 0.1f, -2f);
    }

    public void Assign(GameSavesEntry entry, int loadSaveMode, int localCloudMode )
    {
        // Any mode other than SAVE is drawn as load, and any storage mode other than LOCAL is
        // drawn as cloud.
        if ( loadSaveMode == PanelLoadSave.SAVE )
        {
            if ( localCloudMode == PanelLoadSave.LOCAL)
            {
                icon.ChangeMaterial(mReg.factory.GetMaterial("icon_save.png"));
            } else
            {
                icon.ChangeMaterial(mReg.factory.GetMaterial("icon_cloud_save.png"));
            }
        } else
        {
            if (localCloudMode == PanelLoadSave.LOCAL)
            {
                icon.ChangeMaterial(mReg.factory.GetMaterial("icon_load.png"));
            }
            else
            {
                icon.ChangeMaterial(mReg.factory.GetMaterial("icon_cloud_load.png"));
            }
        }

        fontSlotInfo.SetText( SafeSubstring( entry.content, 55) );
        fontCampaignInfo.SetText( SafeSubstring(entry.campaignInfo, 55));
    }

    public static string SafeSubstring( string value, int length )
    {
        // Keeps at most length characters: an 80-character text yields its first 55, and a
        // 10-character one is returned whole. value must not be null.
        int newLength = Mathf.Min(value.Length, length);
        return value.Substring(0, newLength);
    }

    public static float GetHeight()
    {
        return 0.2f;
    }
}
