/*
 * One cell of a paged 3 by 4 grid that lists characters for an item. It shows a running number,
 * the character's class sprite, an elite badge, the name, and the attribute change the item would
 * bring, or a check mark if the character was just equipped. Init creates the sprites and fonts
 * under a parent object, fills them through Assign and places them through SetPosition. Assign can
 * be called again to reuse the cell for another character or page; a null character hides its
 * character widgets.
 */
using UnityEngine;

public class ItemAssignEntry
{
    public const int COLS_PER_PAGE = 3;
    public const int ROWS_PER_PAGE = 4;

    /// <summary>
    /// 12 entries per page, used to continue the numbering across pages.
    /// </summary>
    const int ENTRIES_PER_PAGE = COLS_PER_PAGE * ROWS_PER_PAGE;

    // I hate just the offsets of eight pixels, anyway...
    public const float START_X = 0.097f;
    public const float START_Y = 0.105f;
    public const float COL_WIDTH = 0.2745f;
    public const float ROW_HEIGHT = 0.192f;

    SystemRegistry mReg;
    UnityEngine.GameObject parent;

    int entryIndex;

    FontBasic fontNumber;

    ScreenSprite spriteCharacter;
    ScreenSprite spriteCharBg;
    ScreenSprite spriteElite;

    FontBasic fontName;
    FontBasic fontDelta;

    ScreenSprite spriteEquipped;

    int[] FRAME_SEQUENCE_0 = new int[] { 0 };
    int[] FRAME_SEQUENCE_1 = new int[] { 1 };
    int[] FRAME_SEQUENCE_5 = new int[] { 5 };

    float spriteScale = 0.81f;
    float fontScale = 0.8f;

    // multiple entries
    float FONT_DIST_X = 0.092f;
    float FONT_ROW_0 = 0.013f;
    float FONT_ROW_1 = 0.013f;
    float FONT_ROW_2 = 0.055f;

    public ItemAssignEntry( SystemRegistry reg, UnityEngine.GameObject _parent)
	{
        this.mReg = reg;
        this.parent = _parent;
    }

    public void Init(int _entryIndex, Char chr, Item newItem )
    {
        this.entryIndex = _entryIndex;
        
        fontNumber = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 0.78f);
        fontNumber.transform.parent = parent.transform;
        fontNumber.SetColorMaterial(MaterialLib.MATERIAL_ORANGE_UPRIGHT);

        // chracter
        if (chr == null)
        {
            spriteCharacter = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera,
                4, 4, "ch_warrior.png", spriteScale);
            // The sheet is cut into 4 by 4 frames and only frame 5 is shown. With no character a
            // warrior sheet fills in, and Assign then hides it.
            spriteCharacter.SetFrameSequence(FRAME_SEQUENCE_5);
        }
        else
        {
            spriteCharacter = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera,
                4, 4, CharFactory.GetCharClassSpecification(mReg, chr.GetClassId()).classImageName, spriteScale);
            spriteCharacter.SetFrameSequence(FRAME_SEQUENCE_5);
        }
        spriteCharacter.transform.parent = parent.transform;
        // char bg
        spriteCharBg = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera,
            1, 2, "bg_char_dark.png", 1f);
        spriteCharBg.transform.parent = parent.transform;

        // elite symbol
        spriteElite = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera,
                2, 1, "elite.png", 0.9f);
        spriteElite.transform.parent = parent.transform;

        // font name
        fontName = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, fontScale + 0.01f);
        fontName.transform.parent = parent.transform;

        fontDelta = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, fontScale - 0.15f);
        fontDelta.transform.parent = parent.transform;

        // equipped marker
        spriteEquipped = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.GetComponent<Camera>(),
            1, 1, "dlg_yes.png", 0.6f);
        spriteEquipped.transform.parent = parent.transform;
        spriteEquipped.SetActive(false);


        // Init numbers from page 1, so index 0 shows as 1.
        Assign(chr, entryIndex, 1, newItem);

        SetPosition(entryIndex);
    }

    public void SetEntrySelected( bool flag )
    {
        if ( flag )
        {
            spriteCharBg.SetFrameSequence(FRAME_SEQUENCE_1);
        } else
        {
            spriteCharBg.SetFrameSequence(FRAME_SEQUENCE_0);
        }
    }

    public void SetPosition(int entryIndex)
    {
        // Row-major layout: index 7 gives row 2 and col 1, so x = 0.097 + 0.2745 = 0.3715 and y =
        // 0.105 + 2 * 0.192 = 0.489.
        int row = entryIndex / COLS_PER_PAGE;
        int col = entryIndex % COLS_PER_PAGE;

        float scaleDistX = col * COL_WIDTH;
        float scaleDistY = row * ROW_HEIGHT;

        float x = START_X + scaleDistX;
        float y = START_Y + scaleDistY;

        // Background frame 0 is the unselected look; SetEntrySelected switches to frame 1.
        spriteCharBg.SetPosition(x, y - 0.005f, -1.2f);
        spriteCharBg.SetFrameSequence(FRAME_SEQUENCE_0);

        fontNumber.SetPosition(x + 0.007f, y + FONT_ROW_0, -2f);
        spriteCharacter.SetPosition(x - 0.006f, y + 0.005f, -2f);

        spriteElite.SetPosition(x + 0.003f, y + 0.122f, -2.2f);
        fontName.SetPosition(x + FONT_DIST_X, y + FONT_ROW_1, -2f);
        fontDelta.SetPosition(x + FONT_DIST_X, y + FONT_ROW_2, -2f);
        // Centres the check mark horizontally inside the background and puts it on the delta text
        // row, which it replaces when shown.
        spriteEquipped.SetPosition( x + (spriteCharBg.GetWidthInScreenSpace() - spriteEquipped.GetWidthInScreenSpace()) / 2, y + FONT_ROW_2, -2.3f);
    }

    public void Assign(Char chr, int listIndex, int pageNo, Item newItem)
    {
        if (chr == null)
        {
            SetActive(false);
            return;
        }

        SetActive(true);

        // One-based running number across pages: page 2 with listIndex 4 gives 1 * 12 + 5 = 17.
        int selectionIndex = (pageNo - 1) * ENTRIES_PER_PAGE + ( listIndex + 1 );

        fontNumber.SetText(selectionIndex + string.Empty);

        // char
        spriteCharacter.ChangeMaterial(mReg.factory.GetMaterial(CharFactory.GetCharClassSpecification(mReg, chr.GetClassId()).classImageName));
        spriteCharacter.SetFrameSequence(FRAME_SEQUENCE_5);

        // elite
        spriteElite.SetFrameSequence(FRAME_SEQUENCE_1);
        if (chr.GetEliteLvl() != 0)
        {
            spriteElite.SetActive(true);
        } else
        {
            spriteElite.SetActive(false);
        }

        // name
        fontName.SetText(chr.GetDisplayName());

        // delta info
        string deltaStr = mReg.items.GetAttributeDeltaInfo(chr, newItem);
        // An empty or null delta means the item changes nothing for this character; the text then
        // reads "No change" in white.
        if ( string.IsNullOrEmpty(deltaStr))
        {
            deltaStr = "No change";
            fontDelta.SetColorMaterial(GameConfiguration.COLOR_WHITE);
        } else
        {
            fontDelta.SetColorMaterial( mReg.items.GetAttributeDeltaColor(chr, newItem));
        }
        fontDelta.SetText(deltaStr, 0.15f, 0f);

        fontName.SetColorMaterial(MaterialLib.MATERIAL_ORANGE_UPRIGHT);

        // check if recently assigned.
        if (chr.tempMarker)
        {
            // Clear
            chr.tempMarker = false;

            // tempMarker is read once and cleared, so the check mark shows on this Assign only.
            // The next Assign for the same character shows the delta again.
            spriteEquipped.SetActive(true);
            fontDelta.SetActive(false);
        }
        else
        {
            // regular body
            spriteEquipped.SetActive(false);
            fontDelta.SetActive(true);
        }
    }

    /// <summary>
    /// Toggles the per-character widgets. The elite badge and the check mark are hidden here in
    /// every case, and Assign turns them back on as needed; the background sprite is not touched,
    /// so it stays visible for empty cells.
    /// </summary>
    void SetActive(bool flag)
    {
        fontNumber.SetActive(flag);
        spriteCharacter.SetActive(flag);
        spriteElite.SetActive(false);
        fontName.SetActive(flag);
        fontDelta.SetActive(flag);
        spriteEquipped.SetActive(false);
    }

}
