/*
 * Turns battlefield taps and action-panel choices into unit selection, movement, basic attacks and
 * special moves (SPM) for the player's units. The uiState field drives everything. Execute reads
 * it to decide whether a tap selects a unit, previews or confirms an action for the selected unit,
 * or aims a chosen skill. Cancel and CancelCharacterSelection take uiState back to the start.
 * CallbackActionPanel moves it between the selected and skill states. Each completed action runs
 * the same closing steps: block the unit for the turn, reset the visuals, record movement
 * statistics and tell cmdQueue the unit has finished.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ManagerAction
{
	/// <summary>
	/// Input states read by Execute and Cancel. START waits for a unit to be picked. SELECTED has a
	/// unit picked and its action panel shown. SKILL_USAGE has a special move chosen from that
	/// panel.
	/// </summary>
	public const int UI_STATE_START = 0;
	public const int UI_STATE_SELECTED = 1;
	public const int UI_STATE_SKILL_USAGE = 2;

	// deprecated
	public const int ST_START = 0;
	/// <summary>
	/// Of these, this class only uses ST_START, to initialise charState; the rest belong with the
	/// deprecated SetState/GetState pair.
	/// </summary>
	public const int ST_SELECTED = 1;
	public const int ST_ATK_CHOSEN_NO_MOVE = 2;
	public const int ST_SPM_CHOSEN_NO_MOVE = 3;
	public const int ST_MOVE_CHOSEN = 4;
	public const int ST_MOVED = 5;
	public const int ST_ATK_CHOSEN_AFTER_MOVE = 6;
	public const int ST_SPM_CHOSEN_AFTER_MOVE = 7;
	public const int ST_MOVE_CHOSEN_AFTER_MOVE = 8;


	// component references
	protected SystemRegistry mReg;
	/// <summary>
	/// ce, res and mat are read from the registry once, in the constructor. Later code sometimes
	/// reads mReg.ce or mReg.mat directly, which gives the same objects only while the registry
	/// fields keep their values.
	/// </summary>
	protected IEngineCharacter ce;
	protected GameConfiguration res;
	private ManagerActionTiles mat;


	// status variables
	public int uiState;
	public int charState;
	/// <summary>
	/// Cleared before the CALL_UNIT and REPLACE checks. In the low-level CALL_UNIT path it holds
	/// the first name of the randomly picked pool unit, saved before the skill executes.
	/// </summary>
	public string allyCallName;
	/// <summary>
	/// Within this class it is only ever set to true: by WARP and by the pool and confirmation
	/// callbacks that execute a skill.
	/// </summary>
	public bool bCriticalUserInput;
	public PanelAction		actionPanel;


	// construction / initialization

	public ManagerAction(SystemRegistry reg, PanelAction theActionPanel)
	{
		// The registry must already hold ce, cfg and mat here, because they are cached rather than
		// looked up on each use.
		mReg = reg;
		ce = mReg.ce;
		res = mReg.cfg;
		mat = mReg.mat;
		uiState = UI_STATE_START; // start
		charState = ST_START; // start
		actionPanel = theActionPanel;
	}


	public int GetUIState()
	{
		return uiState;
	}

	
	// deprecated

	public void SetState(int state)
	{
		charState = state;
	}
	
	
	// deprecated

	public int GetState()
	{
		return charState;
	}
	
	
	
	// gets called when the action button was pressed AFTER the command queue has finished its job
	
	public void Execute(Char cursoredChar = null)
	{
		mReg.cursor.SetInvisible(false);
		
		if (cursoredChar == null)
		{
			// When the caller passes no character, the one standing on the cursor tile is used,
			// which may still be null for an empty tile.
			cursoredChar = mReg.charList.Get(mReg.cursor.GetXY());
		}
		
		switch (uiState)
		{
			case UI_STATE_START:
				SelectCharacter(cursoredChar);
				break;
			case UI_STATE_SELECTED:
				DetermineActionForSelectedChar(cursoredChar);
				break;
			case UI_STATE_SKILL_USAGE:
				// Special case for a skill whose AoE targets the same faction and that is either
				// non-friendly or self-ranged. Tapping another ally here never aims the skill. It
				// switches selection to that ally when the ally can still act; otherwise nothing
				// changes.
				if ((ce.GetActionChar().GetSPMUsed().GetTargetType() != (int)SPM.TARGETTYPE.friendly || mReg.ce.GetActionChar().GetSPMUsed().GetRangeType(ce.GetActionChar() )== (int)SPM.RANGETYPE.self) &&
					ce.GetActionChar().GetSPMUsed().GetAoEType(ce.GetActionChar() ) == (int)SPM.AOETYPE.sameFaction	// special behavior
					&& cursoredChar != null && !cursoredChar.Equals(mReg.ce.GetActionChar())
					&& cursoredChar.IsAlly())
				{
					if (!cursoredChar.HasFinishedTurn() && !cursoredChar.IsBewitched())
					{
						CancelCharacterSelection();
						SelectCharacter(null);
					}
					
					mReg.game.CheckCursorSwitchRequired();
					return;
					
				}
				
				// The affected-area preview is redrawn at the cursor on every tap, so a second tap
				// on the same tile confirms exactly what was shown.
				mat.RemoveAffectedAreaTiles();
				mat.SetAffectedAreaTiles(ce.GetActionChar().GetSPMUsed().GetTargetType(),  mReg.cursor.GetXY(),  ce.GetActionChar().GetSPMUsed().GetAoEType(ce.GetActionChar() ));
				
				// Because of short-circuiting, ExecuteSPM runs only on a repeated tap. When it
				// returns false, because the skill was refused or a confirmation dialog is now
				// pending, the else-if conditions below are checked instead.
				if (mReg.game.IsSameGridPosTappedAgain() && ExecuteSPM())
				{
					// cancel command selection and skill usage	
					uiState = UI_STATE_START;
					mReg.cursor.SetCursorNormal();
					
				} else if (mReg.game.IsSameGridPosTappedAgain() && !ce.GetActionChar().GetXY().Equals(mReg.cursor.GetXY()) 
					&& !mReg.mat.IsRangeTileMov(mReg.cursor.GetXY()) 
					&& !mReg.mat.IsRangeTileSPMAttack( mReg.cursor.GetXY() )
					&& ce.GetActionChar().GetSPMUsed().GetTargetType() != (int)SPM.TARGETTYPE.area )
				{
					// A repeated tap on an enemy outside all range tiles keeps the skill active
					// instead of dropping the selection.
					if (cursoredChar != null && !cursoredChar.IsAlly())
					{
						mReg.game.CheckCursorSwitchRequired();
						return;
					}
					
					// Otherwise the current unit is returned and SelectCharacter(null) picks the
					// cursored unit through ce, or clears the range tiles if there is none.
					CancelCharacterSelection();
					uiState = UI_STATE_START;
					SelectCharacter( null );
					
				} else
				{
					
					Coord cursorPos = mReg.cursor.GetXY();
					
					// On an empty tile for a non-area skill, the tap becomes a walk when no
					// character is in the affected zone or the tile is outside the skill's range
					// tiles.
					if (mReg.charList.Get(cursorPos) == null && ce.GetActionChar().GetSPMUsed().GetTargetType() != (int)SPM.TARGETTYPE.area)
					{
						if (!mReg.mat.IsCharInAffectedZone() || !mReg.mat.IsRangeTileSPMAttack(cursorPos))
						{
							Move();
						}
					} else if (mReg.charList.Get(cursorPos) == null && ce.GetActionChar().GetSPMUsed().GetTargetType() == (int)SPM.TARGETTYPE.area)
					{
						// Area skills can target empty tiles, so a walk is only attempted outside
						// the skill's range tiles.
						if (!mReg.mat.IsRangeTileSPMAttack(cursorPos))
						{
							Move();
						}
					} else
					{
						// do nothing, since SPM range does not apply in character's position
					}
					
				}
				break;
		}
		
		// Runs after every case except the early returns, which call it themselves before leaving.
		mReg.game.CheckCursorSwitchRequired();
	}
	
	
	// gets called from the UI when the back button was pressed
	
	public void Cancel()
	{
		// In START nothing is selected. Both other states return to START, and
		// CancelCharacterSelection puts the unit back at its original tile or dismisses a unit
		// brought in from the pool.
		switch (uiState)
		{
			case UI_STATE_START:
				// do nothing, since input is ignored anyway
				break;
			case UI_STATE_SELECTED:
				uiState = UI_STATE_START;
				CancelCharacterSelection();
				break;
			case UI_STATE_SKILL_USAGE:
				uiState = UI_STATE_START;
				CancelCharacterSelection();
				break;
		}
				
	}
	
	
	// special action methods
	
	protected void SelectCharacter(Char charCursored = null)
	{
		if (charCursored == null)
		{
			// Falls back to whatever ce reports as cursored when no character is passed in.
			charCursored = ce.GetCharacterCursored();
		}
		
		
		
		if (charCursored == null)
		{
			// With nobody to select, any range tiles still drawn from an earlier greyed-out
			// preview are cleared.
			mReg.mat.RemoveRangeTilesMov();
			mReg.mat.RemoveRangeTilesSPMAttack();
			return;
		}
		
		if (!charCursored.IsAlly())
		{
			// Enemies and units that have already acted only get a greyed-out range preview;
			// uiState stays in START.
			VisualizeGreyedOutSelection(charCursored);
			return;
		}
		
		if (charCursored.HasFinishedTurn())
		{
			VisualizeGreyedOutSelection(charCursored);
			return;
		}
		
		
		if (charCursored.IsBewitched())
		{
			// Bewitched allies cannot be selected at all; the message is the only result and no
			// tiles change.
			mReg.game.ShowMessageBox( "", "Bewitched units cannot be used.^^A fully skilled 'Heal' can remove this status effect.");
			return;
		}

		
		uiState = UI_STATE_SELECTED;
		
		// VisualizeSelectedMode also stores the unit as ce's action character, which the panel,
		// Move and every later callback read through ce.GetActionChar().
		VisualizeSelectedMode(charCursored);


		// switch order of buttons if user movement comes first
		if (mReg.game.IsUserTurn())
		{
			mReg.game.panelHud.SetButtonMode(2);
		}
		mReg.game.panelHud.HideReplacables(true);

		// The panel reports the player's choice through CallbackActionPanel. A defaultSkill of -1
		// means no preselection; any other value is passed on as the panel entry to preselect.
		actionPanel.Show( mReg, ce.GetActionChar(), new GUICallbackDelegateActionPanel(CallbackActionPanel));
		if (ce.GetActionChar().defaultSkill != -1)
		{
			actionPanel.PreselectAction( ce.GetActionChar().defaultSkill );
		}

	}
	
	
	protected void DetermineActionForSelectedChar(Char cursoredChar = null)
	{

		// Handles taps while a unit is selected but no skill is active: walk, attack preview,
		// attack confirmation, switch unit or deselect.
		Coord cursorPos = mReg.cursor.GetXY();
		
		if (cursoredChar == null)
		{
			cursoredChar = mReg.charList.Get(cursorPos);
		}
		
		if (cursoredChar == null)
		{
			mReg.mat.RemoveAffectedAreaTiles();
			// Arguments 1 and 1 draw the single-tile movement marker at the cursor.
			mReg.mat.SetAffectedAreaTiles( 1, mReg.cursor.GetXY(), 1 ); // movement visualization
			
			// if user presses the same position a second time deselect the character
			if (mReg.game.IsSameGridPosTappedAgain() && !mReg.mat.IsRangeTileSPMAttack( mReg.cursor.GetXY() )  && !mReg.cursor.IsWalking())
			{
				CancelCharacterSelection();
				uiState = UI_STATE_START;
			} else
			{
				Move();
			}
		} else
		{
				
			if (!cursoredChar.Equals(mReg.ce.GetActionChar()) && cursoredChar.IsAlly())
			{
				
				// Switching to another ally only happens if that ally can still act; otherwise the
				// tap just marks the tile.
				if (!cursoredChar.HasFinishedTurn() && !cursoredChar.IsBewitched())
				{
					CancelCharacterSelection();
					SelectCharacter(null);
				} else
				{
					mReg.mat.SetAffectedAreaTiles( 1, mReg.cursor.GetXY(), 1 ); // movement visualization
				}
				
				return;
			} else if (mReg.game.IsSameGridPosTappedAgain())
			{
				// A repeated tap on a character confirms the basic attack. This includes the
				// unit's own tile, which Attack then ignores.
				Attack();
			} else
			{
				mReg.mat.RemoveAffectedAreaTiles();
				// The first tap on a character only previews; the marker is drawn only if the
				// target position can be attacked from where the unit stands.
				if (mReg.mat.IsPositionAttackable(mReg.ce.GetActionChar(),  mReg.cursor.GetXY()))
				{
					
					// normal attack visualization
					mReg.mat.SetAffectedAreaTiles(1,  mReg.cursor.GetXY(),  1);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Panel entries: 0 is wait, 1 is basic attack, and anything above 1 is a special move already
	/// stored on the unit by the panel. Negative values fall through with no action. The attack and
	/// wait branches return before battlefield input is re-enabled at the end; the skill branch and
	/// any swallowed exception do not.
	/// </summary>
	public void CallbackActionPanel(int chosenItem, bool flagLongPress)
	{
		try 
		{
			Char chrPossibleTarget = mReg.charList.Get(mReg.cursor.GetXY());
			
			if (chosenItem == 1)		// attack chosen
			{
				// Clearing the stored skill makes Move, CallbackMoved and the cursor logic treat
				// the unit as attacking normally.
				ce.GetActionChar().SetSPMUsed(null);
				VisualizeAttackMode(ce.GetActionChar());



				if (chrPossibleTarget != null && !chrPossibleTarget.Equals(mReg.ce.GetActionChar()) && chrPossibleTarget.IsAlly())
				{
					// remove attacking zone when switching to another character
					mReg.mat.RemoveAffectedAreaTiles();
				}
				
				uiState = UI_STATE_SELECTED;
				
				mReg.game.panelHud.SetSPMInfo();
				return;
				
			} else if (chosenItem == 0)		// wait chosen
			{
				// check if another character is in the way already
				if (mReg.charList.HasTwoCharsInPosition( ce.GetActionChar().GetXY() ))
				{
					mReg.game.ShowMessageBox( "Info", "Your position is occupied already.^You have to move to a different spot.");
					return;
				}
				
				Finish();
				return;
				
			} else if (chosenItem > 0)		// spm chosen
			{
				VisualizeSpecialMoveMode(ce.GetActionChar() );
				
				
				// Same condition as the special case in Execute. With the cursor on another ally,
				// any area preview is removed so a same-faction skill shows no target yet.
				if (chrPossibleTarget != null && !chrPossibleTarget.Equals(mReg.ce.GetActionChar()) && chrPossibleTarget.IsAlly() && 
					mReg.ce.GetActionChar().GetSPMUsed().GetTargetType() != (int)SPM.TARGETTYPE.friendly
					&& mReg.ce.GetActionChar().GetSPMUsed().GetAoEType(ce.GetActionChar() ) == (int)SPM.AOETYPE.sameFaction)
				{
					// remove attacking zone when switching to another character
					mReg.mat.RemoveAffectedAreaTiles();
				}
				
				
				
				uiState = UI_STATE_SKILL_USAGE;
				
				mReg.game.panelHud.SetSPMInfo();
			}
		} catch {} // sometimes happens when the second delegate call has been called from PanelAction internally



		mReg.game.isBattlefieldInputActive = true;
	}
	
	
	public void Move()
	{
		// Movement is blocked while an effect is still playing on the unit's tile; the click sound
		// is best-effort and its failures are ignored.
		if (mReg.effects.ExistsActiveEffectForTarget(ce.GetActionChar().GetXY()))
		{
			try{ mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK); }catch{}
			return;
		}
		
		
		
		// A tap on an attack or skill tile that is outside movement range changes only the cursor
		// icon; the unit does not walk.
		if (!mat.IsRangeTileMov( mReg.cursor.GetXY() ) && mat.IsRangeTileSPMAttack( mReg.cursor.GetXY() ))
		{
			if (ce.GetActionChar().GetSPMUsed() != null)
			{
				mReg.cursor.SetCursorSPM();
			} else
			{
				mReg.cursor.SetCursorAttack();
			}
			
			return;
		}
		
		if (!mat.IsRangeTileMov( mReg.cursor.GetXY() ))
		{
			return;
		}
		

		
		// A tap on the unit's own tile never starts a walk.
		if (ce.GetActionChar().GetXY().Equals(mReg.cursor.GetXY()))		// leave cross position?
		{
			return;
		}
		
		
		
		
		mReg.cursor.SetCursorWalk();
		
		// The unit walks only when a set of movement range coordinates exists. The SPM or attack
		// range tiles are cleared first because they were drawn around the old position.
		CoordList movCoords = mat.GetCoordsMovRange();
		
		if (movCoords != null)
		{
			// deselect attack-no-move tiles
			mat.RemoveRangeTilesSPMAttack();
			
			ce.GetActionChar().MoveTo(mReg.cursor.GetXY(), GameConfiguration.CHAR_MOVE_SPEED, movCoords);
		}

	}
	
	
	/// <summary>
	/// Rebuilds the range tiles around the unit's new position after a walk. For an active skill it
	/// also redraws the affected area at the cursor and sets the cursor text; otherwise it shows
	/// the basic attack range.
	/// </summary>
	public void CallbackMoved(Char chr)
	{
		if (chr.GetSPMUsed() != null)
		{
			
			mat.RemoveRangeTilesSPMAttack();
			if (chr.GetSPMUsed().GetTargetType() == (int)SPM.TARGETTYPE.hostile)
			{
				mat.SetAttackRangeTiles(chr.GetXY(), chr.GetSPMUsed().GetRangeType(chr));
			} else
			{
				mat.SetSupportRangeTiles(chr.GetXY(), chr.GetSPMUsed().GetRangeType(chr));
			}
			
			mat.RemoveAffectedAreaTiles();
			mat.SetAffectedAreaTiles( ce.GetActionChar().GetSPMUsed().GetTargetType(),  mReg.cursor.GetXY(),  ce.GetActionChar().GetSPMUsed().GetAoEType(ce.GetActionChar() ));
			
			mReg.cursor.SetText( chr.GetSPMUsed().GetCursorText(chr) );

		} else
		{
			mat.RemoveRangeTilesSPMAttack();
			mat.SetAttackRangeTiles(chr.GetXY(), chr.GetRangeType());
		}
		
		mReg.game.CheckCursorSwitchRequired();
	}
	
	
	/// <summary>
	/// Shared end of a wait command. The unit is blocked and its stored skill cleared before the
	/// tiles are reset, so no skill state carries into the next selection.
	/// </summary>
	protected void Finish()
	{
		// end attack mode
		ce.GetActionChar().SetCharBlockedForThisTurn();
		uiState = UI_STATE_START;
		
		mReg.game.SetTextUsedSPM(string.Empty);
		ce.GetActionChar().SetSPMUsed( null );
		VisualizeStartMode();


		// update movement stats
		ApplyMovementStatistics();


		mReg.cmdQueue.SetFinishedTurnChar(ce.GetActionChar(), true);
		
		if (ce.GetActionChar().IsActionInvokedFromPool())
		{
			ce.GetActionChar().SetActionInvokedFromPool(false);
		}

	}

	// attacks with the basic attack weapon
	protected void Attack()
	{
		// Checks run from cheapest to most specific. Any failure returns silently, except the
		// shared-tile check, which shows a message.
		mReg.cursor.SetCursorAttack();
		
		// check if another character is in the way already
		if (mReg.charList.HasTwoCharsInPosition( ce.GetActionChar().GetXY() ))
		{
			mReg.game.ShowMessageBox( "Info", "Your position is occupied already.^You have to move to a different spot.");
			return;
		}
		
		
		if (ce.GetCharacterCursored() == ce.GetActionChar())
		{
			return;
		}

		// Targets whose HP plus pendingHPLoss is already zero or less are skipped. For example, 4
		// and -4 sum to 0, so the attack is dropped.
		if (ce.GetCharacterCursored().GetHP() + ce.GetCharacterCursored().pendingHPLoss <= 0)
		{
			return;
		}
		
		if (!ce.CanAttack(ce.GetActionChar(), ce.GetCharacterCursored() ))
		{
			return;
		}

		// Attacking a unit the attacker is not at war with needs friendly fire enabled and a
		// yes/no confirmation. Attacks on enemies go straight through with choice 2.
		if (!Faction.IsWarBetween( ce.GetCharacterCursored().GetFaction(),  ce.GetActionChar().GetFaction()))
		{
			if (GameOptions.flagFriendlyFire != (int)Battle.FRIENDLYFIREFLAG_flag.NONE)
			{
				// query for confirmation
				mReg.game.dlgYesNo.Show(mReg, "Query", "Do you really want to attack an ally?", new GUICallbackDelegate(CallbackConfirmAttack));
				
			} else
			{
				return;
			}
		} else
		{
			CallbackConfirmAttack(2);
		}

	}
	
	
	/// <summary>
	/// Any choice except -1 (a dialog refusal) carries out the attack. The value 2 marks a direct
	/// internal call. Battlefield input is re-enabled in both cases.
	/// </summary>
	protected void CallbackConfirmAttack(int choice)
	{
		if (choice != -1)
		{
			ce.GetActionChar().SetCharBlockedForThisTurn();
			uiState = UI_STATE_START;
			mReg.cmdQueue.VisualizeNormalMode(ce.GetActionChar());
			
			// The attack uses the unit's current weapon values and the effect id linked to its
			// weapon.
			ce.Attack(ce.GetActionChar(), ce.GetCharacterCursored(), ce.GetActionChar().GetAtk(), ce.GetActionChar().GetAtkType(), EffectFactory.GetWpnRelatedEffectId( ce.GetActionChar() ));

			ApplyMovementStatistics();
			
			mReg.cmdQueue.SetFinishedTurnChar(ce.GetActionChar(), true);
			if (ce.GetActionChar().IsActionInvokedFromPool())
			{
				ce.GetActionChar().SetActionInvokedFromPool(false);
			}
		}

		mReg.game.isBattlefieldInputActive = true;
	}
	
	
	/// <summary>
	/// Returns true only when the skill ran right away. False covers both a refusal and a hand-off
	/// to a dialog or the character pool panel, whose callback executes the skill later. The range
	/// check comes first, so out-of-range taps never show a message.
	/// </summary>
	protected bool ExecuteSPM()
	{
		SPM spm = ce.GetActionChar().GetSPMUsed();
		
		// check for range
		if (!ActRng.IsInRange( ce.GetActionChar().GetXY(), mReg.cursor.GetXY(), spm.GetRangeType(ce.GetActionChar() )))
		{
			return false;
		}
		
		
		// specials
		switch (spm.GetTargetType())
		{
		case (int)SPM.TARGETTYPE.hostile:
			// Hostile skills need someone in the affected zone. With friendly fire off, that
			// someone must be an opponent.
			if (!mat.IsCharInAffectedZone())		// no char in AoE
			{
				return false;
			}
			
			// don't attack allies when no specific ally targeing skill is used
			if (GameOptions.flagFriendlyFire == (int)Battle.FRIENDLYFIREFLAG_flag.NONE && !mat.IsOpponentInAffectedZone( (int)Battle.HOSTILITYFLAG_type.friendly ))
			{
				return false;
			}
			
			if (spm.GetId() == (int)SPM.ID.KNOCKOUT_STRIKE && ce.GetAdjacentCharacter( ce.GetActionChar().GetXY(), 2) == null)
			{
				return false;
			}
			if (spm.GetRangeType(ce.GetActionChar()) == (int)SPM.RANGETYPE.line && !ce.IsFreeLineOfSight( ce.GetActionChar().GetXY(), mReg.cursor.GetXY() ))
			{
				mReg.game.ShowMessageBox("Info", "Free line of sight is required between unit and opponent.");
				return false;
			}
			
			// These skills put the unit in stealth. Standing on a treasure asks first, and
			// CallbackConfirmStealth then executes the skill.
			if (spm.GetId() == (int)SPM.ID.ITEM_LIFT || spm.GetId() == (int)SPM.ID.PICK_POCKET || spm.GetId() == (int)SPM.ID.CONCEAL || spm.GetId() == (int)SPM.ID.BACKSTAB
				)
			{
				if (ce.GetActionChar() != null && mReg.objList.IsTreasure( ce.GetActionChar().GetX(), ce.GetActionChar().GetY() ))
				{
					// query for confirmation
					mReg.game.dlgYesNo.Show(mReg, "Query", "Stealthed units cannot loot treasure chests.^^Do you want to continue nevertheless?", new GUICallbackDelegate(CallbackConfirmStealth));
					return false;
				}
			}
			
			if (spm.GetId() == (int)SPM.ID.DOMINATE && mReg.objList.IsOutpost( mReg.cursor.GetX(),  mReg.cursor.GetY() ))
			{
				mReg.game.ShowMessageBox("Info", "'" + spm.GetName(ce.GetActionChar()) + "' cannot be used on outposts.");
				return false;
			}
			// With friendly fire on and only allies in the zone, the player must confirm;
			// CallbackConfirmSPMAttack then executes the skill.
			if (mat.IsCharInAffectedZone() && spm.GetRangeType(ce.GetActionChar()) != (int)SPM.RANGETYPE.self && GameOptions.flagFriendlyFire != (int)Battle.FRIENDLYFIREFLAG_flag.NONE && !mat.IsOpponentInAffectedZone( (int)Battle.HOSTILITYFLAG_type.friendly ))
			{
				// query for confirmation
				mReg.game.dlgYesNo.Show(mReg, "Query", "Only allies are in the affected zone. Do you really want to continue?", new GUICallbackDelegate(CallbackConfirmSPMAttack));
				return false;
			}

			// can't convert self with convert
			if (spm.GetAoEType( mReg.ce.GetActionChar() ) == (int)SPM.AOETYPE.sameFaction)
			{
				// Same-faction skills cannot be centred on the caster's own tile, and never hit a
				// cursored unit the caster is not at war with.
				if (ce.GetActionChar().GetXY().Equals( mReg.cursor.GetXY() ))
				{
					return false;
				}

				Char charCursored = ce.GetCharacterCursored();

				if (charCursored != null && !Faction.IsWarBetween( charCursored.GetFaction(),  ce.GetActionChar().GetFaction()))
				{
					// don't convert allies
					if (spm.GetId() == (int)SPM.ID.CONVERT || spm.GetId() == (int)SPM.ID.FAN_OF_FLAMES)
					{
						mReg.game.ShowMessageBox("Info", "'" + spm.GetName(ce.GetActionChar()) + "' cannot be used on allies.");
						return false;
					}

					// don't attack allies when no specific ally targeing skill is used
					return false;
				}
			}
			
			break;
			
			
		case (int)SPM.TARGETTYPE.friendly:
			if (!mat.IsCharInAffectedZone())		// no char in AoE
			{
				return false;
			}
			
			// Without the GOOD friendly-fire setting, a friendly skill needs a buddy in the zone.
			// WARP is the only exception.
			if (GameOptions.flagFriendlyFire != (int)Battle.FRIENDLYFIREFLAG_flag.GOOD && !mat.IsBuddyInAffectedZone() && ce.GetActionChar().GetSPMUsed().GetId() != (int)SPM.ID.WARP)	// allow warping with all hostility flag set
			{
				return false;
			}
			
			if (ce.GetActionChar().GetSPMUsed().GetId() == (int)SPM.ID.SEND_HOME && !mat.IsAllyInAffectedZone() )
			{
				return false;
			}
			
			if (ce.GetActionChar().GetSPMUsed().GetId() == (int)SPM.ID.SEND_HOME && ce.GetCharacterCursored() != null)
			{
				if (ce.GetCharacterCursored().IsHiddenOrProtected())
				{
					return false;
				}

				// Units that have finished their turn can only be sent home with skill level 3 or
				// higher.
				if (ce.GetCharacterCursored().HasFinishedTurn() && ce.GetActionChar().GetSPMUsed().GetSkillLevel(ce.GetActionChar()) < 3)
				{
					mReg.game.ShowMessageBox("Info", "Allies who have finished their turn cannot be sent home, unless the 'Send Home' skill is maxed out.");
					return false;
				}
					
			}
			
			if (ce.GetActionChar().GetSPMUsed().GetId() == (int)SPM.ID.WARP && ce.GetActionChar().GetXY().Equals( mReg.cursor.GetXY()) )
			{
				return false;
			}
			
			if (ce.GetActionChar().GetSPMUsed().GetId() == (int)SPM.ID.PURGE || ce.GetActionChar().GetSPMUsed().GetId() == (int)SPM.ID.SANCTIFY)
			{
				// PURGE and SANCTIFY are refused when the unit already deals holy damage.
				if (ce.GetActionChar().GetAtkType() == (int)Battle.ATKTYPE.HOLY)
				{
					mReg.game.ShowMessageBox("Info", "You decide to keep your superior Holy damage weapon.");
					return false;
				}
			}
			
			if (ce.GetActionChar().GetSPMUsed().GetId() == (int)SPM.ID.INTERVENTION)
			{
				Char charOfInterest = ce.GetCharacterCursored();
				
				// no intervention on enemies
				if (charOfInterest != null && Faction.IsWarBetween( charOfInterest.GetFaction(),  ce.GetActionChar().GetFaction()))
				{
					mReg.game.ShowMessageBox("Info", "Intervention cannot be used on opponents.");
					return false;
				}
			}
			
			if (spm.GetId() == (int)SPM.ID.WARP || spm.GetId() == (int)SPM.ID.INTERVENTION)
			{
				if (mReg.objList.IsOutpost( mReg.cursor.GetX(),  mReg.cursor.GetY() ) || mReg.objList.IsPillar( mReg.cursor.GetX(),  mReg.cursor.GetY() ))
				{
					mReg.game.ShowMessageBox("Info", "'" + spm.GetName(ce.GetActionChar()) + "' cannot be used on outposts or pillars.");
					return false;
				}
			}

			
			if (spm.GetId() == (int)SPM.ID.RESCUE)
			{
				if (ce.GetActionChar() != null && mReg.objList.IsTreasure( ce.GetActionChar().GetX(), ce.GetActionChar().GetY() ))
				{
					// query for confirmation
					mReg.game.dlgYesNo.Show(mReg, "Query", "Stealthed units cannot loot treasure chests.^^Do you want to continue nevertheless?", new GUICallbackDelegate(CallbackConfirmStealth));
					return false;
				}
			}

			if (spm.GetId() == (int)SPM.ID.WARP)
			{
				bCriticalUserInput = true;
			}
			
			if (spm.GetId() == (int)SPM.ID.CALL_UNIT)
			{
				allyCallName = null;
				// CALL_UNIT needs at least one ally outpost on the map.
				if (mReg.objList.GetCoords(Obj.TYPE_OUTPOST_ALLY).GetSize() == 0)
				{
					mReg.game.ShowMessageBox("Info", "The Ally faction doesn't have any outposts here.");
					return false;
				}
				
				// Below level 2, a random usable pool unit is called at once by invoking the
				// replace callback with choice 1. From level 2, the pool panel opens in mode 2 and
				// the panel's callback finishes the skill.
				if (SPMFactory.Create( mReg, (int)SPM.ID.CALL_UNIT).GetSkillLevel( ce.GetActionChar()) < 2)
				{
					// no replacement first - add additional member
					Char activeChar = GetRandomActiveUnitFromAllyPool();
						
					if (activeChar == null)
					{
						mReg.game.ShowMessageBox("Info", "No more unit available.");
						return false;
					}

					allyCallName = activeChar.GetFirstName();	// save this since the char might be in the states of knocked out
					
					CallbackCharPoolSPMReplace(1);
					return true;
				} else
				{
					mReg.game.SwitchOffBattlefield();
					
					actionPanel.SetActive(false);
					
					// deactivate is possible since skill reached level 2
					mReg.game.panelCharPool.Show(mReg,  new GUICallbackDelegate(CallbackCharPoolSPMReplace), 2);
				}
				return false;
			}
			
			break;
			
			
		case (int)SPM.TARGETTYPE.area:		// only cursor tile visualization
			// Area skills need a walkable target tile.
			if (!mReg.ce.IsWalkable( mReg.cursor.GetX(),  mReg.cursor.GetY()))
			{
				return false;
			}

			if (spm.GetId() == (int)SPM.ID.EMPLOY || spm.GetId() == (int)SPM.ID.REPLACE)
			{
				// EMPLOY and REPLACE are refused at the ally cap. For example, 4 active allies
				// with a maximum of 4 shows "(4/4)".
				if (mReg.charList.GetNoOfAllies() >= mReg.allyPool.GetMaxActiveFactionMembers())
				{
					mReg.game.ShowMessageBox("Info", "Maximum of active allies reached ("+mReg.charList.GetNoOfAllies()+"/"+mReg.allyPool.GetMaxActiveFactionMembers()+").");
					return false;
				}
			}
			
			if (spm.GetId() == (int)SPM.ID.EMPLOY || spm.GetId() == (int)SPM.ID.REPLACE)
			{
				if (mReg.objList.IsOutpost( mReg.cursor.GetX(),  mReg.cursor.GetY() ) || mReg.objList.IsPillar( mReg.cursor.GetX(),  mReg.cursor.GetY() ))
				{
					mReg.game.ShowMessageBox("Info", "'" + spm.GetName(ce.GetActionChar()) + "' cannot be used on top of outposts or pillars.");
					return false;
				}
			}
			
			if (spm.GetId() == (int)SPM.ID.REPLACE)
			{
				allyCallName = null;
				if (mReg.objList.GetCoords(Obj.TYPE_OUTPOST_ALLY).GetSize() == 0)
				{
					mReg.game.ShowMessageBox("Info", "The Ally faction doesn't have any outposts here.");
					return false;
				}

				if (mReg.charList.GetNoOfFactionMembers(Faction.ALLY) >= mReg.allyPool.GetMaxActiveFactionMembers())
				{
					mReg.game.ShowMessageBox("Info", "Activation limit reached ("+mReg.charList.GetNoOfFactionMembers(Faction.ALLY)+"/"+mReg.allyPool.GetMaxActiveFactionMembers()+").");
					return false;
				}
				
				// REPLACE hands control to the pool panel in mode 1. CallbackCharPoolSPMAlly then
				// executes the skill, and false is returned in the meantime.
				mReg.game.SwitchOffBattlefield();
				
				actionPanel.SetActive(false);
				
				mReg.game.panelCharPool.Show(mReg, new GUICallbackDelegate(CallbackCharPoolSPMAlly), 1);
				
				return false;
			}
			break;
		}

		
		// Like waiting and attacking, a skill cannot be used while another character shares the
		// caster's tile.
		if (mReg.charList.HasTwoCharsInPosition( ce.GetActionChar().GetXY() ))
		{
			mReg.game.ShowMessageBox( "Info", "Your position is occupied already.^You have to move to a different spot.");
			return false;
		}

		// Choice 2 executes the skill but skips the state and cursor reset. That reset is done by
		// Execute when this method returns true.
		CallbackConfirmSPMAttack(2);
		
		
		return true;
	}

	/// <summary>
	/// Returns a pool unit that is not knocked out, or null. The search starts at a random index
	/// and wraps around with modulo. For example, with size 4 and start 2 it checks indices 2, 3, 0
	/// and 1. bFound is needed because charChampion still holds the last unit checked when none
	/// qualify.
	/// </summary>
	private Char GetRandomActiveUnitFromAllyPool()
	{
		int sizeAlly = mReg.allyPool.GetSize();
		
		if (sizeAlly <= 0)
		{
			return null;
		}

		Char charChampion = null;
		
		int startIndex = Randomizer.getInt(0, sizeAlly - 1);

		bool bFound = false;
		
		for (int i=0; i<sizeAlly; i++)
		{
			int index = (startIndex + i) % sizeAlly;
			charChampion = mReg.allyPool.GetChar(index);

			if (charChampion.GetTurnsStillKnockedOut() <= 0)
			{
				bFound = true;
				break;
			}
		}
		if (bFound)
		{
			return charChampion;
		}
		
		// no active unit found
		return null;
	}

	
	/// <summary>
	/// Callback from the pool panel for REPLACE. Any choice except -1 executes the skill at the
	/// cursor and closes the turn. On -1 the battlefield and the action panel come back, so the
	/// player can choose again.
	/// </summary>
	public void CallbackCharPoolSPMAlly(int choice)
	{
		if (choice != -1)
		{
			ce.GetActionChar().SetCharBlockedForThisTurn();
			ce.GetActionChar().GetSPMUsed().Execute( ce.GetActionChar(),  mReg.cursor.GetXY() );
			
			bCriticalUserInput = true;
			
			uiState = UI_STATE_START;
			mReg.game.CheckCursorSwitchRequired();
			VisualizeStartMode();
			ApplyMovementStatistics();
			
			mReg.cmdQueue.SetFinishedTurnChar(ce.GetActionChar(), true);
			
			if (ce.GetActionChar().IsActionInvokedFromPool())
			{
				ce.GetActionChar().SetActionInvokedFromPool(false);
			}
			
			mReg.game.SwitchOnBattlefield();
			mReg.game.panelHud.SetButtonMode(1);

		} else
		{
			mReg.game.SwitchOnBattlefield();
			
			actionPanel.SetActive(true);
			mReg.game.panelHud.SetButtonMode(2);
		}
	}

	
	/// <summary>
	/// Same flow for CALL_UNIT, reached from the pool panel or directly with choice 1. Unlike the
	/// ally callback, it does not report the unit to cmdQueue as finished.
	/// </summary>
	public void CallbackCharPoolSPMReplace(int choice)
	{
		if (choice != -1)
		{
			ce.GetActionChar().SetCharBlockedForThisTurn();
			ce.GetActionChar().GetSPMUsed().Execute( ce.GetActionChar(),  mReg.cursor.GetXY() );
			
			bCriticalUserInput = true;
			
			uiState = UI_STATE_START;
			mReg.game.CheckCursorSwitchRequired();
			VisualizeStartMode();
			ApplyMovementStatistics();

			if (ce.GetActionChar().IsActionInvokedFromPool())
			{
				ce.GetActionChar().SetActionInvokedFromPool(false);
			}
			
			mReg.game.SwitchOnBattlefield();
			mReg.game.panelHud.SetButtonMode(1);
			
		} else
		{
			mReg.game.SwitchOnBattlefield();
			
			actionPanel.SetActive(true);
			mReg.game.panelHud.SetButtonMode(2);
		}
	}
	
	
	/// <summary>
	/// Only an explicit yes (choice 1) gives up chest looting. The choice is then passed on
	/// unchanged, so -1 still cancels.
	/// </summary>
	protected void CallbackConfirmStealth(int choice)
	{
		if (choice == 1)
		{
			ce.GetActionChar().canLootChest = false;
		}
		CallbackConfirmSPMAttack(choice);
	}
	
	
	/// <summary>
	/// Choice 1 comes from a yes in a dialog and also resets the UI state and cursor. Choice 2
	/// comes from direct internal calls. -1 executes nothing, but battlefield input is re-enabled
	/// for every choice.
	/// </summary>
	protected void CallbackConfirmSPMAttack(int choice)
	{
		if (choice == 1)
		{
			bCriticalUserInput = true;
			uiState = UI_STATE_START;
			mReg.cursor.SetCursorNormal();
		}
		
		if (choice != -1)
		{
			ce.GetActionChar().SetCharBlockedForThisTurn();
			ce.GetActionChar().GetSPMUsed().Execute( ce.GetActionChar(),  mReg.cursor.GetXY() );

			VisualizeStartMode();
			ApplyMovementStatistics();
			mReg.cmdQueue.SetFinishedTurnChar(ce.GetActionChar(), true);
			
			if (ce.GetActionChar().IsActionInvokedFromPool())
			{
				ce.GetActionChar().SetActionInvokedFromPool(false);
			}
		}

		mReg.game.isBattlefieldInputActive = true;
	}
	
	
	public void CancelCharacterSelection()
	{

		// Guards against repeated taps arriving after the action character has already been
		// cleared.
		if (ce.GetActionChar() == null) // happens when mouse tapped multiple times while process is still running
		{ 
			return;
		}
		
		
		uiState = UI_STATE_START;
		ce.GetActionChar().SetSPMUsed(null); 
		mReg.game.panelHud.fontSPMText.SetActive(false);
		
		// The HUD tab follows what is under the cursor: the character tab if a unit stands there,
		// otherwise the non-character tab.
		Char chr = mReg.charList.Get(mReg.cursor.GetXY());
		if (chr == null)
		{
			mReg.game.panelHud.tabChar.SetActive(false);
			mReg.game.panelHud.tabNonChar.SetActive(true);
		} else
		{
			mReg.game.panelHud.tabChar.SetActive(true);
			mReg.game.panelHud.tabNonChar.SetActive(false);
		}
		
		if (ce.GetActionChar().IsActionInvokedFromPool())
		{
			// A unit brought in from the pool is sent back, and its employment counters are
			// decremented to undo the activation. Other units are put back at the coordinate they
			// started from.
			mReg.allyPool.Deactivate( ce.GetActionChar());
			ce.GetActionChar().statEmployed--;
			mReg.sm.GetCurrentScenarioStats().statEmployedAllies--;
			
			ce.GetActionChar().SetActionInvokedFromPool(false);
		} else
		{
			// move char back to original position
			Coord coordBack = ce.GetActionCharOrigCoord();
			ce.SetPosition(ce.GetActionChar(), coordBack.GetX(), coordBack.GetY());
		}
		// The action character is cleared only after the steps above, which all read it.
		mReg.ce.SetActionChar(null);
		
		
		// reset tiles here, to reset affected area also and so on
		VisualizeStartMode();
	}
	
	
	
	// visualization part
	
	public void VisualizeStartMode()
	{
		// Removes movement, attack and selection tiles. When it is the user's turn it restores HUD
		// button mode 1 and hides the action panel.
		mat.RemoveRangeTilesMov();
		mat.RemoveRangeTilesSPMAttack();
		mat.RemoveSelectionTile();
		mReg.game.CheckCursorSwitchRequired();
		
		if (mReg.game.IsUserTurn())
		{
			mReg.game.panelHud.SetButtonMode(1);
		}
		mReg.game.panelHud.HideReplacables(false);
		
		actionPanel.SetActive(false);
		
		// force update since setFinishTurn may delay it for one cmdQueue cycle and result in inappropriate buttons shown
		mReg.game.panelHud.EnforceUpdate();

	}
	
	
	public void VisualizeSelectedMode(Char chr)
	{
		// Selecting stores the unit in ce before drawing. Movement tiles are drawn normally
		// (false) rather than greyed.
		ce.SetActionChar(chr);
		mat.SetMovementRangeTiles(chr, false);
		mat.SetAttackRangeTiles(chr.GetXY(), chr.GetRangeType());
		mat.SetSelectionTile(chr);
		
		mReg.game.CheckCursorSwitchRequired();
	}
	
	public void VisualizeGreyedOutSelection(Char chr)
	{
		if (mReg.game.isBusy)
		{
			return;
		}
		
		// Greyed-out previews clear the action character, so later taps are not treated as
		// commands for this unit.
		ce.SetActionChar(null);
		mat.SetMovementRangeTiles(chr, true);
		// The preview range is the range type's maximum plus one if the unit can use
		// SWIPHT_STRIKE. For example, a maximum of 1 becomes 2.
		int range = ActRng.GetMaxRange(chr.GetRangeType());
		if (chr.CanUseSPM((int)SPM.ID.SWIPHT_STRIKE))
		{
			range++;
		}
		mat.SetAttackRangeTilesGreyedOut(chr.GetXY(), chr.GetMovRange(), range);
	}
	
	public void VisualizeMovedMode(Char chr)
	{
		mReg.game.CheckCursorSwitchRequired();
	}
	
	public void VisualizeAttackMode(Char chr)
	{
		mat.SetAttackRangeTiles(chr.GetXY(), chr.GetRangeType());
		mat.SetAffectedAreaTiles( 1,  mReg.cursor.GetXY(),  1 );

		mReg.game.CheckCursorSwitchRequired();
	}
	
	public void VisualizeSpecialMoveMode(Char chr)
	{
		// Hostile skills draw attack-range tiles around the unit; friendly and area skills draw
		// support-range tiles.
		if (chr.GetSPMUsed().GetTargetType() == (int)SPM.TARGETTYPE.hostile)
		{
			mat.SetAttackRangeTiles(chr.GetXY(), chr.GetSPMUsed().GetRangeType(chr));
		} else
		{
			mat.SetSupportRangeTiles(chr.GetXY(), chr.GetSPMUsed().GetRangeType(chr));
		}
		
		mat.SetAffectedAreaTiles( ce.GetActionChar().GetSPMUsed().GetTargetType(), mReg.cursor.GetXY(),  ce.GetActionChar().GetSPMUsed().GetAoEType(chr));
		
		mReg.game.CheckCursorSwitchRequired();
	}
	
	/// <summary>
	/// Adds the distance between the turn's starting coordinate and the current position to both
	/// the unit's and the scenario's movement totals. Callers run it before ce drops the action
	/// character.
	/// </summary>
	private void ApplyMovementStatistics()
	{
		// update movement statistics
		int movedDistance = ce.GetActionCharOrigCoord().GetDistance( ce.GetActionChar().GetXY() );
		ce.GetActionChar().statMoved += movedDistance;
		mReg.sm.GetCurrentScenarioStats().statAlliesMoved += movedDistance;
	}
}
