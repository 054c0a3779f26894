/*
 * Runs a scripted conversation over the battlefield, one speaker line at a time. StartDialog
 * builds the panel's sprites and fonts on first use through CreateEntries, widens the camera
 * viewport, hides the HUD, blocks battlefield input and locks the camera to the cursor before
 * showing the first row. Update then advances on each mouse release. StartNextMonolog finds each
 * row's speaker in the character list, then the ally pool, then the enemy pool, and points cursor
 * and camera at that speaker. EndDialog undoes the camera, input and HUD changes once the rows run
 * out or Skip is pressed.
 */
using UnityEngine;
using System;

public class PanelTalk : MonoBehaviour{
	protected MouseController	mouseController = new MouseController();
	private const float ROW_SPRITE = 0.758f;
	private const float ROW_NAME = 0.954f;
	private const float ROW_TEXT = 0.773f;

	private SystemRegistry					mReg;
    public FontBasic fontSpeakerText;
    public FontBasic fontSpeakerName;
    private ScreenSprite spriteSpeaker;
	public ScreenSprite	spriteEliteMark;
    public Button	btnCancel;
	/// <summary>
	/// These sprites are static, so instances share them; each CreateEntries call reparents them
	/// under its own panel.
	/// </summary>
	private static ScreenSprite			backgroundHor=null;
	private static ScreenSprite			delimiterLine=null;
	private static ScreenSprite			tutorialImage=null;
	private bool				isTalkActive;
	/// <summary>
	/// Set when a row's speaker cannot be found, so the next Update moves on without waiting for a
	/// click.
	/// </summary>
	private bool				flagSkipNextMonolog;
	private float				DIALOG_TEXT_X_POS = 0.17f;
	private float				SPEAKER_IMAGE_X_POS = 0.01f;	
 	/// <summary>
 	/// Each row holds a speaker name in column 0 and the line's text in column 1, shown in row
 	/// order.
 	/// </summary>
 	private string[,]			conversation;
 	private int					monologCounter;
	/// <summary>
	/// Guards CreateEntries so it runs only on the first StartDialog of this instance.
	/// </summary>
	private bool				flagInitialized;

	
	//---------------------------------------------------------------------------
	public PanelTalk() : base(){
	}

	//---------------------------------------------------------------------------
	public void CreateEntries( SystemRegistry reg ){
		mReg = reg;

		if( tutorialImage == null ){
			tutorialImage = mReg.factory.CreateScreenSprite( mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 
				2, 1, 
				"tutorial_img_1.png", 0.85f );
		}
		tutorialImage.transform.parent = this.gameObject.transform;
		tutorialImage.SetPosition( 0.89f, -0.0011f, 0f );
		tutorialImage.name = "Tutorial Image";
		
		if( backgroundHor == null ){
			backgroundHor = mReg.factory.CreateScreenSpriteTiled( mReg, mReg.game.orthoCamera.GetComponent<Camera>(),
				"bg_tile_opaque.png", 7, 1 );
		}
		backgroundHor.transform.parent = this.gameObject.transform;
		backgroundHor.SetPosition( 0f, 0.755f, 0f );
        backgroundHor.name = "Bg Hor";

		if( delimiterLine == null ){
			delimiterLine = mReg.factory.CreateScreenSpriteTiled( mReg, mReg.game.orthoCamera.GetComponent<Camera>(),
				"bg_tile_delimiter.png", 7, 0 );
		}
		delimiterLine.transform.parent = this.gameObject.transform;
		delimiterLine.SetPosition( 0f, 0.745f, -1 );
        delimiterLine.name = "Bg Hor";

		// A flagPortraits of 0 selects "character_portraits_new.png" and any other value
		// "character_portraits.png"; ResetPortraits applies the same mapping.
		if(GameOptions.flagPortraits == 0)
		{
			spriteSpeaker = mReg.factory.CreateScreenSprite( mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 
	            7, 7, 
	            "character_portraits_new.png", 0.86f );	
		}
		else
		{
			spriteSpeaker = mReg.factory.CreateScreenSprite( mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 
	            7, 7, 
	            "character_portraits.png", 0.86f );
		}
        spriteSpeaker.transform.parent = this.gameObject.transform;
        spriteSpeaker.name = "Speaker";

		// The elite mark and the cancel button are built only when the field is still null; the
		// mark always shows frame 1.
		if( spriteEliteMark == null ){
	       	spriteEliteMark = mReg.factory.CreateScreenSprite( mReg, mReg.game.orthoCamera.GetComponent<Camera>(), 
	            2, 1, 
	            "elite.png", 0.9f );	
	       	spriteEliteMark.transform.parent = this.gameObject.transform;
	       	spriteEliteMark.name = "Elite mark";
	       	spriteEliteMark.SetFrameSequence(new int[]{1});
		}

        if (btnCancel == null) {
            btnCancel = mReg.factory.CreateButton(mReg, false);
            btnCancel.transform.parent = this.gameObject.transform;
        }
        // Skip styling and placement are reapplied even to a button that already existed.
        btnCancel.SetStateBlackAndWhite();
        btnCancel.SetText("Skip");
        btnCancel.SetPosition(GameConfiguration.BUTTON_RIGHT_X, GameConfiguration.BUTTON_RIGHT_Y, -0.9f);
              
        // Both fonts are never created here, so they must already be assigned on the component.
        fontSpeakerText.Init( reg, mReg.game.orthoCamera );		
		fontSpeakerName.Init( reg, mReg.game.orthoCamera );		
	}

    /// <summary>
    /// Swaps the portrait material to match the current option; before CreateEntries has built the
    /// sprite it does nothing.
    /// </summary>
    public void ResetPortraits()
    {
		if (spriteSpeaker == null)
			return;

        string portrait = "character_portraits_new.png";

        if (GameOptions.flagPortraits != 0)
        {
            portrait = "character_portraits.png";
        }

		spriteSpeaker.ChangeMaterial(mReg.factory.GetMaterial(portrait));
    }
	//===========================================================================
	// 		
	private void Update(){
		// A pending skip is handled before any click. On a release, a hit on Skip ends the dialog;
		// otherwise the first click reveals text still being typed and the next click advances.
		if( isTalkActive == true ){
			if( flagSkipNextMonolog == true ){
				StartNextMonolog();
				return;
			}
			
		    if( ( mouseController.IsButtonReleased() == true ) ){
		        if( btnCancel.HitTest( Input.mousePosition ) == true ){
		        	EndDialog();
		        	return;
		        }
		        
		        if( fontSpeakerText.IsBusy() == true ){
		        	fontSpeakerText.FlushCharByCharText();
		        	return;
		        }else{
		        	StartNextMonolog();
		        }
			}
		}
	}

	//---------------------------------------------------------------------------
	public void StartDialog( SystemRegistry reg, string[,] dialog ){
		if( flagInitialized == false ){
			flagInitialized = true;
			CreateEntries( reg );
		}
		
        // The tutorial image appears only in scenario 6 of the "Tut" campaign: frame 0 (new int[1]
        // holds a single zero) on turn 1 with exactly one ally, frame 1 otherwise.
        if( ( mReg.game.Cmp().GetId().Equals("Tut") ) && mReg.sm.GetScenId() == 6){
        	//first turn of tut level
        	if( (mReg.sm.GetTurnNo() == 1) && 
        		(mReg.charList.GetNoOfAllies() == 1) ){
        		tutorialImage.SetFrameSequence(new int[1]);
        	}else{
        		tutorialImage.SetFrameSequence(new int[]{1});
        	}
			tutorialImage.SetActive(true);
		}else{
			tutorialImage.SetActive(false);
		}
		
		mouseController.Reset();
		conversation = dialog;
        
        // The viewport width is set to 1 while talking, and EndDialog sets it back to
        // BATTLEFIELD_WIDTH; cameraObjects copies the rect so both cameras stay aligned.
        mReg.camera.GetComponent<Camera>().rect = new Rect(mReg.camera.GetComponent<Camera>().rect.x,
            mReg.camera.GetComponent<Camera>().rect.y,
            1f,
            mReg.camera.GetComponent<Camera>().rect.height);
        mReg.cameraObjects.rect = mReg.camera.GetComponent<Camera>().rect;

		mReg.camera.ZoomInForDialog();		
        mReg.game.panelHud.SetActive( false );
		mReg.game.isBattlefieldInputActive = false;

		SetActive( true );
		isTalkActive = true;
		mReg.camera.Lock(mReg.cursor.transform);
		mReg.cursor.SetCursorTalk();

		// Starts at -1 so the increment in StartNextMonolog lands on row 0.
		monologCounter = -1;
		StartNextMonolog();
	}

	//---------------------------------------------------------------------------
	private void EndDialog(){

        // Restores the viewport width that StartDialog widened, keeping the same x, y and height.
        mReg.camera.GetComponent<Camera>().rect = new Rect(mReg.camera.GetComponent<Camera>().rect.x,
            mReg.camera.GetComponent<Camera>().rect.y,
            GameConfiguration.BATTLEFIELD_WIDTH,
            mReg.camera.GetComponent<Camera>().rect.height);
        mReg.cameraObjects.rect = mReg.camera.GetComponent<Camera>().rect;

        mReg.camera.Reset();
		mReg.camera.ZoomOutFromDialog();
		isTalkActive = false;
        // Stops char-by-char typing so no text keeps appearing on the hidden panel.
        fontSpeakerText.SwitchOffCharByCharDisplay();
		mReg.game.isBattlefieldInputActive = true;
        mReg.camera.Unlock();    
		mReg.cursor.SetCursorNormal();
		SetActive(false);
        mReg.game.panelHud.SetActive( true );
	}

	//---------------------------------------------------------------------------
	private void StartNextMonolog(){
		Char		from;
		int			i;
		int			noOfChars;

		flagSkipNextMonolog = false;
		monologCounter++;
		// With 3 rows, calls reaching 0, 1 and 2 show lines; the call reaching 3 ends the dialog.
		if( monologCounter == conversation.GetLength(0) ){
			EndDialog();
			return;
		}
		// Character names in the text are replaced before the speaker is looked up.
		String text = mReg.ce.ReplaceCharNames( conversation[monologCounter,1] );
		try{
			String  	name = conversation[monologCounter,0];
			// "@random" in any letter case becomes sm.randomName if that names someone in the
			// character list; otherwise it becomes the first ally by index with elite level 0.
			// With no such ally it stays "@random".
			if( name.ToLower().Equals("@random") ){
				if(!String.IsNullOrEmpty(mReg.sm.randomName) && (mReg.charList.GetCharByName(mReg.sm.randomName) != null)){
					name = mReg.sm.randomName;
				}else{
					noOfChars = mReg.charList.GetSize();
					for( i=0; i< noOfChars; i++ ){
						Char	c = mReg.charList.GetCharByIndex(i);
						if( c.IsAlly() == true && c.GetEliteLvl() == 0 ){
							name = c.GetFirstName();
							break;
						}
					}				
				}
			}
			
			from = mReg.charList.GetCharByName( name );
			if( from == null ){		//try reserve units in the pool
				// A reserve ally is moved to the first ally outpost's tile, if there is
				// one, so the cursor and camera have a place to go.
				from = mReg.allyPool.GetCharByName( conversation[monologCounter,0] );
				CoordList availableCoords = mReg.objList.GetCoords(Obj.TYPE_OUTPOST_ALLY);
				if( from != null && availableCoords != null && availableCoords.IsEmpty()==false){
					from.SetXY( availableCoords.GetFirst().GetX(), availableCoords.GetFirst().GetY() );
				}
			}		
			if( from == null ){		
				// An enemy found in the pool keeps its coordinates unchanged.
				from = mReg.enemyPool.GetCharByName( conversation[monologCounter,0] );
			}
			if( from != null ){
				fontSpeakerText.SetTextForCharByCharDisplay( text, 0.65f, 0.0f );				
				//special treatment for a speaker sprite
				fontSpeakerText.SetPosition(DIALOG_TEXT_X_POS, ROW_TEXT, -1.0f );
				spriteSpeaker.SetPosition(SPEAKER_IMAGE_X_POS, ROW_SPRITE, -1.0f );
				// Puts the elite mark 0.001 right of the portrait's x and 0.052 below its top
				// edge, at z -1.5, in front of the portrait's -1.0.
				spriteEliteMark.SetPosition( spriteSpeaker.GetX() + 0.001f, spriteSpeaker.GetY() + spriteSpeaker.GetHeightInScreenSpace()	- 0.052f, -1.5f );
				from.SetHidden(false);
				mReg.cursor.SetXY( from.GetXY() );
				fontSpeakerName.SetText( from.GetDisplayName() );
				
				if( from.IsAlly() == true ){
					fontSpeakerName.SetColorMaterial(GameConfiguration.COLOR_BLUE);
				}else if( from.IsEnemy() == true ){
					fontSpeakerName.SetColorMaterial(GameConfiguration.COLOR_RED);
				}else{
					fontSpeakerName.SetColorMaterial(GameConfiguration.COLOR_TEXT);			
				}

				// Centres the name over the portrait: with portrait width 0.1 and name width 0.06,
				// x = 0.01 + (0.1 - 0.06) / 2 = 0.03.
				fontSpeakerName.SetPosition( SPEAKER_IMAGE_X_POS + ( spriteSpeaker.GetWidthInScreenSpace() - fontSpeakerName.GetWidthInScreenSpace() ) / 2f, ROW_NAME, -1.0f );
		        spriteSpeaker.SetFrameSequence( new int[]{from.GetPortraitIndex()} );

				if( from.GetEliteLvl() != 0 ){
					spriteEliteMark.SetActive(true);
				}else{
					spriteEliteMark.SetActive(false);
				}
				
				mReg.camera.SetGridPositionCentred( from.GetX(), from.GetY() );
			}else{
				// The row stays unshown; Update calls StartNextMonolog again on the next frame.
				flagSkipNextMonolog = true;
			}
		}catch(Exception e){
		}
	}

	//---------------------------------------------------------------------------
	public void SetActive( bool flag ){
		// While the object is inactive Unity does not call Update, so clicks are ignored.
		this.gameObject.SetActive( flag );
	}

	//---------------------------------------------------------------------------
	public bool IsBusy(){
		// True from StartDialog until EndDialog runs.
		return isTalkActive;
	}

}
