/*
 * Modal message box built from screen sprites and bitmap fonts. Show saves and clears the game's
 * input flags, blocks the main update, lays out the text and background bars, and activates the
 * object. While the object is active, Update waits for a mouse release anywhere on screen. It then
 * hides the box, restores the flags, unblocks the main update and calls the optional callback with
 * 0. A static flag keeps a second message from opening while one is shown, across all instances.
 */
using UnityEngine;

public class DlgMessage : MonoBehaviour
{
    const float TEXT_DISTANCE_TO_BORDER = 0.052f;
    const float HEADER_BAR_HEIGHT = 0.085f;

    GUICallbackDelegate callInputHandler;

    SystemRegistry mReg;
    /// <summary>
    /// Static, so every DlgMessage shares it; it stays true from Show until the closing click in
    /// Update.
    /// </summary>
    private static bool currentlyCalled = false;

    public ScreenSprite bgTitleBar;
    public ScreenSprite bgBottomBar;

    public FontBasic font;

    public FontBasic fontHeader;

    bool isBattlefieldBackup;
    bool isScrollListBackup;
    bool isCharPanelBackup;
    bool isHudBackup;

    protected MouseController mouseController = new MouseController();

    public void Show( SystemRegistry reg, string header, string message, int color )
    {
        Show(reg, header, message, color, null);
    }

    public void Show(SystemRegistry reg, string header, string message)
    {
        // Uses black text and no callback.
        Show(reg, header, message, GameConfiguration.COLOR_BLACK, null);
    }

    public void Show(SystemRegistry reg, string header, string message, int color, GUICallbackDelegate callbackFunction)
    {
        this.mReg = reg;

        // prohibit multiple usages until closed / multi thread resource locking
        if (currentlyCalled)
        {
            return;
        }
        currentlyCalled = true;
        this.callInputHandler = callbackFunction;

        isBattlefieldBackup = mReg.game.isBattlefieldInputActive;
        isScrollListBackup = mReg.game.isScrollListInputActive;
        isCharPanelBackup = mReg.game.isCharPanelInputActive;
        isHudBackup = mReg.game.isHudInputActive;

        mReg.game.isBattlefieldInputActive = false;
        mReg.game.isScrollListInputActive = false;
        mReg.game.isCharPanelInputActive = false;
        mReg.game.isHudInputActive = false;
        mReg.game.isAllyCampInputActive = false;

        mReg.game.flagMainUpdateBlocked = true;

        mouseController.Reset();

        InitElements( header, message, color ); 

        this.gameObject.SetActive(true);
    }

    void InitElements( string header, string message, int color )
    {
        header = string.Empty;

        // Text
        font.Init(mReg, mReg.game.orthoCamera);
        font.SetColorMaterial(color);
        font.SetText(message, 0.4f, -0.004f);
        // move to absolute center
        font.SetPosition(font.GetCenterX(), font.GetCenterY() - mReg.camera.GetComponent<Camera>().rect.y / 2, -3f);

        // Background header
        bgTitleBar.Init(mReg, mReg.game.orthoCamera);
        bgTitleBar.SetPosition(bgTitleBar.GetCenterX(), font.GetY() - TEXT_DISTANCE_TO_BORDER - HEADER_BAR_HEIGHT, -2.5f);
        // Stretch factor for the title bar sprite: the text height plus a margin above and below
        // plus the header band, divided by the sprite's own height. Example: text 0.2 and sprite
        // 0.5 give (0.2 + 0.104 + 0.085) / 0.5 = 0.778.
        float fillRate = (font.GetHeightInScreenSpace() + 2 * TEXT_DISTANCE_TO_BORDER + HEADER_BAR_HEIGHT) / bgTitleBar.GetHeightInScreenSpace();
        bgTitleBar.SetFillRateVertically(fillRate);

        // bg bottom: Set X and Y and scale y 
        bgBottomBar.Init(mReg, mReg.game.orthoCamera);
        // Placed at the title bar's Y plus its height times the stretch factor, so the bottom bar
        // starts where the stretched bar ends.
        bgBottomBar.SetPosition(bgBottomBar.GetCenterX(), 
            bgTitleBar.GetY() + bgTitleBar.GetHeightInScreenSpace() * fillRate, -2.5f);

        // header information
        fontHeader.Init(mReg, mReg.game.orthoCamera);
        fontHeader.SetColorMaterial( GameConfiguration.COLOR_BLACK );
        fontHeader.SetText(header);
        fontHeader.SetPosition(fontHeader.GetCenterX(), bgTitleBar.GetY() + 0.014f, -3f);
    }

    void Update()
    {
        // Unity calls Update only while the object is active, so this check applies only to an
        // open message. Any release closes it; there is no hit test.
        if (mouseController.IsButtonReleased())
        {
            this.gameObject.SetActive(false);

            mReg.game.isBattlefieldInputActive = isBattlefieldBackup;
            mReg.game.isScrollListInputActive = isScrollListBackup;
            mReg.game.isCharPanelInputActive = isCharPanelBackup;
            mReg.game.isHudInputActive = isHudBackup;
            mReg.game.isAllyCampInputActive = true;

            mReg.game.flagMainUpdateBlocked = false;
            // release multiple usage
            currentlyCalled = false;

            // return value only needed for test
            if (callInputHandler != null)
            {
                callInputHandler(0);
            }
        }
    }
}
