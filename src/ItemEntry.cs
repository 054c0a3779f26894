/*
 * One row of the scrollable item list, reused in buy, sell and assign modes. Create builds the
 * row's sprites and fonts on the scroll-list camera, SetPosition lays them out for the mode, and
 * Assign fills them from an item. An arrow compares the item's quality with what a character wears
 * in the same slot, and a check mark flags equipped items. The right column shows either a price
 * in silver or, in assign mode, an equip status with a character name. Rows are 0.2 apart, so row
 * n starts at n * 0.2.
 */
using UnityEngine;


/**
 * This class is a little bit hacked. It contains all kind of data which is not used
 * in all modes. The right solution would be to have different entryes and only share
 * a common class. I didnt to more complex positioning calculations instead ffor beeing
 * smart.
 **/
public class ItemEntry {

    const float COL_1 = 0.01f;
    const float COL_2 = 0.135f;
    const float COL_3 = 0.77f;

    SystemRegistry mReg;
    UnityEngine.GameObject parent;

    int entryIndex;

    ScreenSprite spriteItem;
    ScreenSprite spriteCoins;
    ScreenSprite spriteUpDown;

    ScreenSprite spriteEquipped;

    FontBasic fontName;
    FontBasic fontCharNameBestFit;
    FontBasic fontAttributes;
    FontBasic fontPrice;

    /// <summary>
    /// The character the owning panel was opened for; when it is null, Assign picks a character
    /// from the ally pool for each item.
    /// </summary>
    Char chrPanelCalledFor;

    int[] FRAME_SEQ_UP = new int[] { 0 };
    int[] FRAME_SEQ_DOWN = new int[] { 1 };
    float localScale = 1.3f;

    public ItemEntry( SystemRegistry reg, UnityEngine.GameObject _parent)
	{
        this.mReg = reg;
        this.parent = _parent;
    }

    public void Create(int _entryIndex, Item item, byte shopMode, Char _chrPanelCalledFor, bool flagSelectUnit )
    {
        this.entryIndex = _entryIndex;
        this.chrPanelCalledFor = _chrPanelCalledFor;

        spriteItem = mReg.factory.CreateScreenSprite(mReg, mReg.game.scrollListCamera.GetComponent<Camera>(),
            6, 11, "items.png", localScale - 0.06f);
        spriteItem.transform.parent = parent.transform;

        spriteCoins = mReg.factory.CreateScreenSprite(mReg, mReg.game.scrollListCamera.GetComponent<Camera>(),
            1, 1, "silver_coins.png", localScale);
        spriteCoins.transform.parent = parent.transform;

        spriteUpDown = mReg.factory.CreateScreenSprite(mReg, mReg.game.scrollListCamera.GetComponent<Camera>(),
            2, 1, "up_down.png", localScale);
        spriteUpDown.transform.parent = parent.transform;

        spriteEquipped = mReg.factory.CreateScreenSprite(mReg, mReg.game.scrollListCamera.GetComponent<Camera>(),
            1, 1, "dlg_yes.png", localScale - 0.6f);
        spriteEquipped.transform.parent = parent.transform;

        fontName = mReg.factory.CreateScreenFont(mReg, mReg.game.scrollListCamera.GetComponent<Camera>(), localScale);
        fontName.transform.parent = parent.transform;
        fontName.SetColorMaterial(MaterialLib.MATERIAL_ORANGE_UPRIGHT);

        fontCharNameBestFit = mReg.factory.CreateScreenFont(mReg, mReg.game.scrollListCamera.GetComponent<Camera>(), localScale - 0.22f );
        fontCharNameBestFit.transform.parent = parent.transform;
        fontCharNameBestFit.SetColorMaterial(GameConfiguration.COLOR_BLUE);

        fontAttributes = mReg.factory.CreateScreenFont(mReg, mReg.game.scrollListCamera.GetComponent<Camera>(), localScale - 0.15f);
        fontAttributes.transform.parent = parent.transform;

        fontPrice = mReg.factory.CreateScreenFont(mReg, mReg.game.scrollListCamera.GetComponent<Camera>(), localScale);
        fontPrice.transform.parent = parent.transform;
        fontPrice.SetColorMaterial(MaterialLib.MATERIAL_ORANGE_UPRIGHT);

        // Layout runs before Assign because Assign only changes text, colours, frames and
        // visibility, never positions.
        SetPosition(entryIndex * GetHeight(), shopMode, flagSelectUnit);
        Assign(item, shopMode, chrPanelCalledFor, flagSelectUnit);
    }

    public void SetPosition(float yPos, byte shopMode, bool flagSelectUnit)
    {
        spriteItem.SetPosition(ItemEntry.COL_1, yPos + 0.017f, -2f);
        fontName.SetPosition(ItemEntry.COL_2, yPos + 0.04f, -2f);
        // 780 for 6/7 digits
        spriteCoins.SetPosition(ItemEntry.COL_3 - 0.06f, yPos + 0.046f, -2f);
        // Assign mode uses two lines on the right. Without unit selection the status sits at 0.04
        // with the character name below at 0.1; with unit selection the status stands alone at
        // 0.06.
        if (shopMode == ScrollableItemList.SHOP_MODE_ASSIGN)
        {
            if ( flagSelectUnit )
            {
                fontPrice.SetPosition(ItemEntry.COL_3 - 0.06f, yPos + 0.06f, -2f);
            } else
            {
                fontPrice.SetPosition(ItemEntry.COL_3 - 0.06f, yPos + 0.04f, -2f);
            }
            fontCharNameBestFit.SetPosition(ItemEntry.COL_3 - 0.06f, yPos + 0.1f, -2f);
        } else
        {
            // Buy and sell modes put the price to the right of the coin icon instead.
            fontPrice.SetPosition(ItemEntry.COL_3 + 0.005f, yPos + 0.06f, -2f);
        }
        spriteUpDown.SetPosition(ItemEntry.COL_3 - 0.108f, yPos + 0.052f, -2f);
        spriteEquipped.SetPosition(-0.08f, yPos + 0.042f, -2f);
        fontAttributes.SetPosition(ItemEntry.COL_2, yPos + 0.11f, -2f);
    }

    public void Assign(Item item, byte shopMode, Char _chrPanelCalledFor, bool flagSelectUnit)
    {
        // The character is stored even for a null item, and a null item leaves every widget
        // showing its previous content.
        chrPanelCalledFor = _chrPanelCalledFor;

        if (item == null)
        {
            // happens on empty list
            return;
        }

        // Picks the item picture from the 6 by 11 item sheet by item type.
        spriteItem.ReplaceFirstFrame(ItemSpec.GetFrameForItemType(item.type));

        fontName.SetText(item.name);
        fontAttributes.SetText(mReg.items.GetItemInfo(item));

        Char chr = chrPanelCalledFor;
        // only do if character is not already defined, happens in shop mode
        if (chrPanelCalledFor == null)
        {
            // Used only when no character was passed: the item service chooses, from all allies,
            // the character to compare against.
            chr = mReg.items.GetCharForItemImprovement(mReg.allyPool.GetChars(), item);
        }

        // not in use case - nothing known that could be compared
        if ( chr == null )
        {
            spriteUpDown.SetActive(false);
        } else
        {
            // in use case - 
            // if entry is not in use, just dont show this arrow
            spriteUpDown.SetActive(true);

            // compare if either better
            MiniItem miniItem = chr.equipment[mReg.items.GetItemSlot(item)];
            // The item's slot selects the piece the character wears now, which is looked up as a
            // full Item so its quality can be read.
            Item equippedItem = mReg.items.GetItem(miniItem.type, miniItem.lvl);
            int qualityEquipped = mReg.items.GetItemQuality(equippedItem);
            int qualityChecked = mReg.items.GetItemQuality(item);

            // show arrows
            if (qualityChecked > qualityEquipped)
            {
                // Frame 0 is the up arrow for higher quality and frame 1 the down arrow for lower;
                // equal quality hides the arrow.
                spriteUpDown.SetFrameSequence(FRAME_SEQ_UP);

            } else if ( qualityChecked < qualityEquipped )
            {
                spriteUpDown.SetFrameSequence(FRAME_SEQ_DOWN);

            } else
            {
                spriteUpDown.SetActive(false);
            }
        }

        // equipped marker
        if (shopMode != ScrollableItemList.SHOP_MODE_BUY && item.flagEquipped)
        {
            // The equipped check mark is never shown in buy mode, even for an equipped item.
            spriteEquipped.SetActive(true);
        } else
        {
            spriteEquipped.SetActive(false);
        }
        
        // in assign mode show the equip state instead of a price
        if ( shopMode == ScrollableItemList.SHOP_MODE_ASSIGN)
        {
            fontPrice.SetColorMaterial(GameConfiguration.COLOR_WHITE);
            fontName.SetColorMaterial(item.GetColor());
            fontAttributes.SetColorMaterial(GameConfiguration.COLOR_WHITE);
            spriteCoins.SetActive(false);
            // Assign-mode status: no character gives "Obsolete", an unequipped item gives "Select
            // unit" or "Equip for" plus the character's name, and an equipped one gives
            // "Equipped". The coin icon is hidden.
            if ( chr == null)
            {
                fontPrice.SetText("Obsolete");
                fontCharNameBestFit.SetActive(false);
            } else if (!item.flagEquipped )
            {
                if ( flagSelectUnit )
                {
                    fontPrice.SetText("Select unit");
                    fontCharNameBestFit.SetActive(false);
                } else
                { 
                    fontPrice.SetText("Equip for");
                    fontCharNameBestFit.SetActive(true);
                    fontCharNameBestFit.SetText(chr.GetDisplayName());
                }
            } else
            {
                fontPrice.SetText("Equipped");
                fontCharNameBestFit.SetActive(false);
            }
        } else
        {
            spriteCoins.SetActive(true);
            fontCharNameBestFit.SetActive(false);
            // Sell mode shows the sell-back share using integer division; if SELL_PER_CENT were
            // 50, a price of 155 would give 7750 / 100 = 77.
            int price = item.price;
            if ( shopMode == ScrollableItemList.SHOP_MODE_SELL)
            {
                // ratio-sell-back
                price = price * GameConfiguration.SELL_PER_CENT / 100;
            }

            fontPrice.SetText( price + string.Empty );
            // Buy mode greys out the row when the full price exceeds the silver from
            // Char.GetSilver; equal silver still counts as affordable.
            if (shopMode == ScrollableItemList.SHOP_MODE_BUY && item.price > Char.GetSilver())
            {
                fontName.SetColorMaterial(GameConfiguration.COLOR_GREY_DARK);
                fontPrice.SetColorMaterial(GameConfiguration.COLOR_GREY_DARK);
                fontAttributes.SetColorMaterial(GameConfiguration.COLOR_GREY_DARK);
            }
            else
            {
                fontPrice.SetColorMaterial(GameConfiguration.COLOR_WHITE);
                fontAttributes.SetColorMaterial(GameConfiguration.COLOR_WHITE);
                fontName.SetColorMaterial(item.GetColor());
            }
        }
        
    }

    public static float GetHeight()
    {
        return 0.2f;
    }

    /// <summary>
    /// Assign never reactivates the price font, so once it is disabled it stays hidden for later
    /// assigns of this row.
    /// </summary>
    public void DisablePrice()
    {
        fontPrice.SetActive(false);
    }

}
