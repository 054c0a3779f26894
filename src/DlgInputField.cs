/*
 * Modal text-entry dialog. Show fills a Unity InputField, saves the game's input flags and
 * switches them off, then waits. The OK or Cancel button handler calls CloseDialog, which hides
 * the canvas and writes the saved flags back. OK passes the entered text to the caller's callback
 * only after the dialog is closed. GetInstance looks up a DlgInputField in the scene on first use
 * and caches it in a static field.
 */
using UnityEngine;
using UnityEngine.UI;

public class DlgInputField : MonoBehaviour
{

    private static DlgInputField instance = null;
    public static DlgInputField GetInstance()
    {
        if (instance == null)
        {
            // FindObjectOfType searches the loaded scene, so a call can return null when no
            // DlgInputField exists yet; a null result is looked up again on the next call.
            instance = DlgInputField.FindObjectOfType<DlgInputField>();
        }
        return instance;
    }

	public GameObject canvasObject;
	public Text textHeader;
	public InputField textContent;

    public delegate void GUICallbackDelegateInputField(string fieldValue);

	private GUICallbackDelegateInputField callbackOk;
    SystemRegistry mReg;

    bool isBattlefieldBackup;
    bool isScrollListBackup;
    bool isCharPanelBackup;
    bool isHudBackup;
    bool isPanelSaveBackup;

    protected MouseController mouseController = new MouseController();

    public bool Show(SystemRegistry reg, string header, string content, int characterLimit, GUICallbackDelegateInputField callbackForOk)
    {
        this.mReg = reg;
        this.SetActive(true);
		this.callbackOk = callbackForOk;

		this.textHeader.text = header;
        this.textContent.ActivateInputField();
        // Caret characters in the preset text become line breaks, so "a^b" shows as two lines.
        this.textContent.text = content.Replace("^", "\n");
        this.textContent.Select();
        this.textContent.characterLimit = characterLimit;

        // Backups are taken before the flags are cleared, and CloseDialog writes them back.
        // Calling Show twice without a close in between would store the already cleared values as
        // the backup.
        isBattlefieldBackup = mReg.game.isBattlefieldInputActive;
        isScrollListBackup = mReg.game.isScrollListInputActive;
        isCharPanelBackup = mReg.game.isCharPanelInputActive;
        isPanelSaveBackup = mReg.game.panelLoadSave.isInputActive;
        isHudBackup = mReg.game.isHudInputActive;

        mReg.game.isBattlefieldInputActive = false;
        mReg.game.isScrollListInputActive = false;
        mReg.game.isCharPanelInputActive = false;
        mReg.game.isHudInputActive = false;
        mReg.game.isAllyCampInputActive = false;
        mReg.game.panelLoadSave.isInputActive = false;
            
        mouseController.Reset();

        return true;
    }

    public void OnClickOk()
    {
        // do not change content if there is nothing
        if (this.textContent.text.Length == 0)
        {
            return;
        }
        
        this.CloseDialog();
        if (this.callbackOk != null)
        {
        	this.callbackOk(this.textContent.text);
        }
        // we cant destroy ourselves anymore else callback wont work
	}
    


	public void OnClickCancel()
    {
        this.CloseDialog();
        // we cant destroy ourselves anymore else callback wont work
	}

    private void CloseDialog()
    {
        this.SetActive(false);
        mouseController.SetExclusiveUsage(false);

        mReg.game.isBattlefieldInputActive = isBattlefieldBackup;
        mReg.game.isScrollListInputActive = isScrollListBackup;
        mReg.game.isCharPanelInputActive = isCharPanelBackup;
        mReg.game.isHudInputActive = isHudBackup;
        mReg.game.panelLoadSave.isInputActive = isPanelSaveBackup;

        // Ally camp input has no backup: it is switched on at every close, whatever it was before
        // Show.
        mReg.game.isAllyCampInputActive = true;
    }
    
    public void SetActive( bool flag )
    {
		this.canvasObject.SetActive(flag);
	}
}
