/*
 * Modal yes/no question box. Show refuses a second use while one is open, takes exclusive mouse
 * use, saves and clears the game's input flags, lays out text, bars and two buttons, and activates
 * the object. On each mouse release, Update hit-tests the mouse against both buttons. ReturnResult
 * restores the saved state, hides the box and passes YES (1) or NO (-1) to the callback. A release
 * outside both buttons leaves the dialog open.
 */
using UnityEngine;

/*
 * Generic dialog with message and yes/no. 
 * */
public class DlgYesNo : MonoBehaviour
{
    public const int NO = -1;
    public const int YES = 1;

    const float TEXT_DISTANCE_TO_BORDER = 0.052f;
    const float HEADER_BAR_HEIGHT = 0.085f;

    GUICallbackDelegate callInputHandler;
    SystemRegistry mReg;

    public ScreenSprite bgTitleBar;
    public ScreenSprite bgBottomBar;

    public ScreenSprite btnYes;
    public ScreenSprite btnNo;

    public FontBasic font;

    public FontBasic fontHeader;

    bool isBattlefieldBackup;
    bool isScrollListBackup;
    bool isCharPanelBackup;
    bool isHudBackup;

    /// <summary>
    /// Per-instance guard, true from Show until ReturnResult; it does not block other DlgYesNo
    /// objects.
    /// </summary>
    bool flagCurrentlyUsed;

    protected MouseController mouseController = new MouseController();

    public bool Show(SystemRegistry reg, string header, string message, GUICallbackDelegate callbackFunction)
    {
        if (this.flagCurrentlyUsed)
        {
            // The caller learns of a refused Show from the false result; nothing is shown and the
            // callback is not stored.
            return false;
        }
        mouseController.SetExclusiveUsage(true);
        
        this.flagCurrentlyUsed = true;

        this.mReg = reg;
        
        isBattlefieldBackup = mReg.game.isBattlefieldInputActive;
        isScrollListBackup = mReg.game.isScrollListInputActive;
        isCharPanelBackup = mReg.game.isCharPanelInputActive;
        isHudBackup = mReg.game.isHudInputActive;

        mReg.game.isBattlefieldInputActive = false;
        mReg.game.isScrollListInputActive = false;
        mReg.game.isCharPanelInputActive = false;
        mReg.game.isHudInputActive = false;
        mReg.game.isAllyCampInputActive = false;

        mouseController.Reset();

        this.callInputHandler = callbackFunction;

        InitElements(header, message);

        this.gameObject.SetActive(true);
        return true;
    }

    void InitElements( string header, string message )
    {
        header = string.Empty;

        // Buttons yes/no
        btnYes.Init(mReg, mReg.game.orthoCamera);

        // Text
        font.Init(mReg, mReg.game.orthoCamera);
        font.SetColorMaterial( GameConfiguration.COLOR_BLACK );
        font.SetText(message, 0.4f, -0.004f);
        // move to absolute center
        font.SetPosition(font.GetCenterX(), font.GetCenterY() - mReg.camera.GetComponent<Camera>().rect.y / 2, -7f);

        // Background header
        bgTitleBar.Init(mReg, mReg.game.orthoCamera);
        bgTitleBar.SetPosition(bgTitleBar.GetCenterX(), font.GetY() - TEXT_DISTANCE_TO_BORDER - HEADER_BAR_HEIGHT, -6.5f);
        // btnYes is initialised at the top of InitElements because its height enters this sum. The
        // sum covers the text, both margins, the extra half band and one button row, and is
        // divided by the sprite height to give the stretch factor.
        float fillRate = ( font.GetHeightInScreenSpace() 
            + 2*TEXT_DISTANCE_TO_BORDER 
            + 0.085f / 2 // This is a hack, there is half a button missing somewhere, maybe lineHeight or something
            + btnYes.GetHeightInScreenSpace()
            ) / bgTitleBar.GetHeightInScreenSpace();
        bgTitleBar.SetFillRateVertically(fillRate);

        // bg bottom: Set X and Y and scale y 
        bgBottomBar.Init(mReg, mReg.game.orthoCamera);
        bgBottomBar.SetPosition(bgBottomBar.GetCenterX(), 
            bgTitleBar.GetY() + bgTitleBar.GetHeightInScreenSpace() * fillRate, -6.5f);
        
        // Buttons yes/no
        btnYes.SetPosition(btnYes.GetCenterX() - 0.1f, bgBottomBar.GetY() + bgBottomBar.GetHeightInScreenSpace() - 0.2f, -7f);
        // Both buttons sit 0.2 above the bottom bar's far edge (its Y plus its height) and 0.1
        // left and right of their centred X, so they move with the text height.
        btnNo.Init(mReg, mReg.game.orthoCamera);
        btnNo.SetPosition(btnNo.GetCenterX() + 0.1f, bgBottomBar.GetY() + bgBottomBar.GetHeightInScreenSpace() - 0.2f, -7f);
        
        // header information
        fontHeader.Init(mReg, mReg.game.orthoCamera);
        fontHeader.SetColorMaterial(GameConfiguration.COLOR_BLACK);
        fontHeader.SetText(header);
        fontHeader.SetPosition(fontHeader.GetCenterX(), bgTitleBar.GetY() + 0.014f, -7f);
    }

    void Update()
    {
        if (mouseController.IsButtonReleased())
        {
            if (btnYes.HitTest(Input.mousePosition))
            {
                ReturnResult(DlgYesNo.YES);
            }
            if (btnNo.HitTest(Input.mousePosition))
            {
                ReturnResult(DlgYesNo.NO);
            }            
        }
    }

    void ReturnResult( int result )
    {
        // State is restored and flagCurrentlyUsed is cleared before the callback runs, so the
        // callback can open a new question on this same object without being refused.
        mouseController.SetExclusiveUsage(false);
        mReg.game.isBattlefieldInputActive = isBattlefieldBackup;
        mReg.game.isScrollListInputActive = isScrollListBackup;
        mReg.game.isCharPanelInputActive = isCharPanelBackup;
        mReg.game.isHudInputActive = isHudBackup;
        mReg.game.isAllyCampInputActive = true;
        this.flagCurrentlyUsed = false;
        this.gameObject.SetActive(false);
        // There is no null check here, so Show must be given a callback.
        callInputHandler(result);
    }
}
