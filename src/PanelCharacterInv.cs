/*
 * Items tab: CreateContent builds one picture and one text line per slot, once; InitContent
 * refills them from the unit's equipped items on every Show.
 */
using UnityEngine;

/// <summary>
/// The four items a unit has equipped, each with its picture and attributes.
/// </summary>
public class PanelCharacterInv : PanelCharacter {
	private static readonly string[] SLOT_NAMES = { "Weapon", "Armour", "Shield", "Amulet" };

	private ScreenSprite[] spriteItems = new ScreenSprite[SLOT_NAMES.Length];
	private FontBasic[] fontItems = new FontBasic[SLOT_NAMES.Length];

	protected override void CreateContent() {
		for (int i = 0; i < SLOT_NAMES.Length; i++) {
			spriteItems[i] = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera, 6, 11, "items.png", 1.3f);
			spriteItems[i].transform.parent = gameObject.transform;
			// Rows are 0.15 apart, starting at 0.25; the text sits slightly lower at 0.26 + i *
			// 0.15.
			spriteItems[i].SetPosition(0.03f, 0.25f + i * 0.15f, -1f);
			fontItems[i] = CreateFont(1f, 0.12f, 0.26f + i * 0.15f);
		}
	}

	protected override void InitContent() {
		for (int i = 0; i < SLOT_NAMES.Length; i++) {
			// The label shown for index i is SLOT_NAMES[i], so the label order must match the slot
			// indices GetEquippedItem expects.
			Item item = mReg.items.GetEquippedItem(chr, i);
			// An empty slot hides its picture and shows, for example, "Weapon: -".
			spriteItems[i].gameObject.SetActive(item != null);
			if (item == null) {
				fontItems[i].SetText(SLOT_NAMES[i] + ": -");
			} else {
				spriteItems[i].ReplaceFirstFrame(ItemSpec.GetFrameForItemType(item.type));
				// The "^" puts the item info on a second line under the name.
				fontItems[i].SetText(SLOT_NAMES[i] + ": " + item.name + "^" + mReg.items.GetItemInfo(item), 0f, 0.01f);
			}
		}
	}
}
