/*
 * Turns the Escape key on Android or Windows Phone into an exit prompt, and quits a frame or two
 * after the player confirms. Init must run first, because until then backKeyEventOngoing stays
 * true and Update ignores the key.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AndroidBackButton : MonoBehaviour 
{
	private		SystemRegistry		mReg;
	private		int					flagShutdown;
	private		bool				backKeyEventOngoing				= true;

	
	public void Init(SystemRegistry reg)
	{
		backKeyEventOngoing			= false;
		flagShutdown				= 0;
		mReg						= reg;
	}


	void Update () 
	{
		// After a yes, flagShutdown goes from 1 to 2 on one frame and Application.Quit runs on the
		// next.
		if(flagShutdown == 1)
		{
			flagShutdown++;
		}
		else
		if(flagShutdown == 2)
		{
			Application.Quit();
		}
		
		if(backKeyEventOngoing)
		{
			return;
		}
		
		if(Application.platform == RuntimePlatform.Android ||
			Application.platform == RuntimePlatform.WP8Player)
		{
			if(Input.GetKey(KeyCode.Escape)) 
			{		
				try
				{
					if(
						mReg.game.dlgYesNo.Show(mReg, 
												string.Empty, 
												"Exit the game? You can continue where you left off next time.",
												CallbackWithdrawFromGame)
					)
					{
						// This blocks new prompts while the dialog is open. A no answer clears it.
						backKeyEventOngoing	= true;
					}
				}
				catch
				{
					Application.Quit();
				}
				
				return;
			}
		}
	}


	private void CallbackWithdrawFromGame(int yesNo)
	{
		if(yesNo == DlgYesNo.YES)
		{
			flagShutdown				= 1;
		}
		
		else
		{
			backKeyEventOngoing			= false;
		}
	}


}
