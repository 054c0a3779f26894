/*
 * Builds the campaign selection menu with one item per registry campaign name; in either highscore
 * mode only the campaign whose id is "Tut" is listed. Show clears the old items before the base
 * menu shows.
 */
using UnityEngine;

public class PanelCampaign : Menu
{	
	override protected void AddMenuItems () {

		startPosY = 0.13f; 
		buttonDistanceY = 0.14f; 

		FlexList campaigns = mReg.cmps.GetCampaigns(); 
		
		int noOfCampaigns = campaigns.Count; 
		
		for (int i = 0; i < noOfCampaigns; ++i) {
			CampaignRecord campaignRecord = (CampaignRecord)campaigns.Get(i); 
			if (mReg.game.IsHighscore() || mReg.game.IsHighscore2()) {
				if (campaignRecord.GetId().Equals("Tut") == false) {
					continue; 
				}
			}
			AddMenuItem(campaignRecord.name);
		}	
	}
	
	
	override public void Show (SystemRegistry reg, GUICallbackDelegate callbackFunction) {
		
		ResetMenuItems();
		base.Show(reg, callbackFunction);
	}
}
