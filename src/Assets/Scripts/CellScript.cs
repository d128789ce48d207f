using UnityEngine;
using System.Collections;

// This script is used for controlling individual cell movement, grid tile appearances,
// and tile changes.

public class CellScript : MonoBehaviour {

	// Arrays of sprites used for cell display
	public Sprite[] usedSprites;							// Balls and power-ups
	public Sprite[] otherSprites;
	public Sprite[] environmentStyle1;
	public Sprite[] verticalHedgeStyle1;
	public Sprite[] obstacleStyle1;
	public Sprite[] sideCellsStyle1;
	private int numberOfGroups;								// Number of different Ball cell types
	private int spriteIndex;								// Indicator of which sprite to use

	// Object references			
	public SpriteRenderer osnovniOblik;						// Main body of the cell (the sprite)
	private Animation animacije; 							// Cell's animations
	public SpriteRenderer layer1Sprite;						// Grab indicator
	public SpriteRenderer layer2Sprite;						// Secondary Sprite, Freeze, Desease
	public GameObject thisObject;							// Cell Object (not Main Cell nor Cell Parent)
	public GameObject mainCell;								// Main Cell Object (inside Parent Cell container)
	public float hintDelays;								// Delay between Ball and Ball Object wobble animations
	public Transform particleHolder;
	
	// Cell Behaviour fields
	private float sideWallHeight = -1.2f;					// Position of wall cells
	private float regularHeight;							// Default Cell Height (usualy of balls) (set in Awake)
	private float environmentHeight = -0.4f; 				// Position of environment cells (obstacles, trees)
	private float activeHeight = -2.2f;						// 	Position in front of the usual when selected or in the current path
	private float highlightHeight = -2.4f;					// 	Position in front of the usual when highlighted
	private float cellDist;	                        		// Distance between two cells (center to center) at scale 1
	public float cornerDist;                                // Distance between cell center and the corner of the cell 
	public float bigTreeScaleMax = 1;						// Variable scale for big trees (min and max values)
	public float bigTreeScaleMin = 1;
	public float medTreeScaleMax = 1;						// Variable scale for medium trees (min and max values)
	public float medTreeScaleMin = 1;
	
	// Components used to check cell properties		  // Cell possesions that can be checked
	[HideInInspector]
	public bool isMovable;									// Ball, gem, key, bomb, zub
	[HideInInspector]
	public bool isSelectable;								// Ball (non-mob)
	[HideInInspector]
	public bool isChangeable;								// Ball (non-mob, non-powerup)
	[HideInInspector]
	public bool isPowerUp;									// Any ball powerup
	[HideInInspector]
	public bool canBeFirst;									// Ball, powerup except shuffle
	[HideInInspector]
	public bool inChain;									// in the current path/bubble
	[HideInInspector]
	public bool allreadyLessen;								// Used to prevent cahin processing
	[HideInInspector]
	public bool moving;										// Current ball falling or moving (used to prevent collider clicks)
	[HideInInspector]
	public bool stopedLastFrame;							// If the cell stoped falling this or last frame
	[HideInInspector]
	public bool isGrabbed;									// Ball, bomb (non-mobs)
	[HideInInspector]
	public bool isEnvironment;								// Any environment cell
	[HideInInspector]
	public bool isKey;										// The key
	[HideInInspector]
	public bool isGem;										// The gem
	[HideInInspector]
	public bool isBomb;										// Bomb
	[HideInInspector]
	public bool isZub;										// Zub
	[HideInInspector]
	public bool isMob;										// Mob
	[HideInInspector]
	public bool isDesease;									// Desease spreader
	[HideInInspector]
	public bool isHighlight;								// If the cell wobbles to help the player
	[HideInInspector]
	public bool isConverted;								// If converter powerup has been used on it; undoes when new converter is placed on top or down of the cell
	[HideInInspector]
	public bool allreadyProcessed;							// If a bomb or desease influenced this cell this cycle, will skip influencing again
	[HideInInspector]
	public bool isNew;										// If new objective needs to be loosely collected
	[HideInInspector]
	public bool isVolcano;									// Volcanoes
	[HideInInspector]
	public bool shouldWobble;								// New objective has been collected
	[HideInInspector]
	public bool envUsed;									// If the environment cell is already filled with big tree, small tree or hedge
	
	// Cell Variables
	[HideInInspector]   				// Cell type per board
	public byte colorID;									// Ball color type
	[HideInInspector]
	public byte obstacle;									// Indestructible Obstacle
	[HideInInspector]
	public byte crate;										// Box that needs to be destroyed
	[HideInInspector]
	public byte frozen; 									// Cel covered in ice
	[HideInInspector]
	public byte sideCell; 									// Two colored cells at the side
	
	[HideInInspector]   				// Cell type per game
	public byte oldColorID;									// Color before conversion
	[HideInInspector]
	public byte chainPassing;								// Determinses if frozen cell collects bombs without a ice break
	[HideInInspector]
	public byte volcanoStunned;								// disratled volcano
	[HideInInspector]
	public int envAround;
	[HideInInspector]
	public byte activeColor;								// Currently chosen color (initialized as 10)
	[HideInInspector]
	public int bombsAffect;								// If cell is destroyed by a bomb (0 - no, 1 - remove 2 - remove 2 steps)
	[HideInInspector]
	public byte bombsNeeded;								// What type of bomb is needed to destroy that cell

	[HideInInspector]
	public int curCol, curRow;								// Current grid position
	[HideInInspector]
	public int converterCol, converterRow;					// Used for determinating what cell converted the cell
	
	// Variable Use
	[HideInInspector]
	public int powerUpID;									// false - 0, breaker - 1, converter - 2
	[HideInInspector]
	public int oldPowerUpID;								// used for undoing convert
	[HideInInspector]
	public int envStyle;									// Used to pick a random tree sprite
	[HideInInspector]
	public int sideStyle;									// Used to pick a side cell sprite
	[HideInInspector]
	public Vector3 oldPosition;								// Used to determinate the transit position
	[HideInInspector]
	public Vector3 newPosition;								// Used to determinate the transit position



	void Awake () {											// Get the animation component
		numberOfGroups = 5;
		cellDist = 0.86f;
		// Every height is divided by the cell's z scale. At scale 2, activeHeight -2.2 becomes
		// -1.1. regularHeight starts at 0, so it stays 0. Awake runs once, so the values are
		// divided only once.
		regularHeight /= thisObject.transform.localScale.z;
		sideWallHeight /= thisObject.transform.localScale.z;
		environmentHeight /= thisObject.transform.localScale.z;
		activeHeight /= thisObject.transform.localScale.z;
		highlightHeight /= thisObject.transform.localScale.z;
		// Half a cell, in the cell's own scale: 0.86 / (2 * 1) = 0.43 at scale 1. PutMedTree uses
		// this to shift a tree into the corner.
		cornerDist = cellDist/ (2 * thisObject.transform.localScale.x); 
		// A ball is raised to activeHeight only when its colorID equals activeColor. ResetCell
		// also puts this value back to 10.
		activeColor = 10;
		animacije = osnovniOblik.GetComponent<Animation>();
	}

	/// <summary>
	/// Returns the cell to a blank state. It does not change curCol/curRow, envStyle, sideStyle or
	/// the converter fields.
	/// </summary>
	public void ResetCell() {
		// Characteristics
		isMovable = false;
		moving = false;
		isSelectable = false;
		isChangeable = false;
		isPowerUp = false;
		canBeFirst = false;
		inChain = false;
		chainPassing = 0;
		allreadyLessen = false;
		allreadyProcessed = false;
		isGrabbed = false;
		isKey = false;
		isGem = false;
		isBomb = false;
		isZub = false;
		isMob = false;
		isDesease = false;
		isVolcano = false;
		isHighlight = false;
		isConverted = false;
		isNew = false;

		// Variables
		colorID = 0;
		obstacle = 0;
		crate = 0;
		frozen = 0;
		sideCell = 0;
		powerUpID = 0;
		
		// Display
		osnovniOblik.enabled = false;
		layer1Sprite.enabled = false;
		layer2Sprite.enabled = false;
		osnovniOblik.color = Color.white;
		thisObject.transform.localPosition = Vector3.zero;
		volcanoStunned = 0;
		spriteIndex = 0;

		isEnvironment = false;
		envUsed = false;
		
		stopedLastFrame = false;
		shouldWobble = false;
		
		envAround = 0;
		activeColor = 10;
		bombsAffect = 0;
		bombsNeeded = 0;
		
		// The animation is played before the transform reset below, and the rotation reset undoes
		// any Rotate from side cells or hedges.
		animacije.Play ("ElementsFall_2");			// Return Position to Start
		mainCell.transform.localScale = Vector3.one;
		mainCell.transform.localPosition = Vector3.zero;
		mainCell.transform.localRotation = Quaternion.identity;
	}
	
	/// <summary>
	/// Unlike ResetCell, this only hides the sprites and keeps every flag and value.
	/// </summary>
	public void HideCell() {
		osnovniOblik.enabled = false;
		layer1Sprite.enabled = false;
		layer2Sprite.enabled = false;
		osnovniOblik.color = Color.white;
		mainCell.transform.localPosition = new Vector3(0, 0 ,regularHeight);
	}
	
	/// <summary>
	/// layer1 1 means grabbed and 2 means power-up. layer2 1..3 is the ice strength, and other
	/// values add no ice.
	/// </summary>
	public void ChangeToBall(int col, int row, byte type, byte layer1, byte layer2, int pwrID) {			// Ball change
		curCol = col;
		curRow = row;
		isMovable = true;
		isSelectable = true;
		isChangeable = true;
		canBeFirst = true;
		isPowerUp = false;

		colorID = type;
		powerUpID = pwrID;
		// A pwrID of -1 keeps a plain ball even when layer1 asks for a power-up.
		if (layer1==2 && pwrID != -1) {
			// Sprites come in pairs: the even index is the normal frame and the one before it is
			// the highlighted frame. Color 3 with power-up 2 gives 2 * (3 + 2 * 5) = 26, and 25 is
			// its highlight.
			spriteIndex = 2 * (colorID + (powerUpID* numberOfGroups));
			isChangeable = false;
			isPowerUp = true;
			// Power-up 1 cannot start a path.
			if (powerUpID == 1) {
				canBeFirst = false;
			}
		} else {
			// A plain ball of color 3 uses sprite 6, with 5 as its highlight. colorID must be at
			// least 1 for the highlight index to exist.
			spriteIndex = 2 * colorID;
		}
		// A cell in the path or showing a hint keeps its lifted depth and highlighted frame when
		// it is redrawn.
		if(inChain || isHighlight) {
			mainCell.transform.localPosition = new Vector3(0, 0 , highlightHeight);
			osnovniOblik.sprite = usedSprites [ spriteIndex - 1];
		} else {
			osnovniOblik.sprite = usedSprites [ spriteIndex ];
			if (colorID == activeColor) {
				mainCell.transform.localPosition = new Vector3(0, 0 , activeHeight);
			} else {
				mainCell.transform.localPosition = new Vector3(0, 0 , regularHeight);
			}
		}
		osnovniOblik.enabled = true;
		// The grab is cleared first and only set again when layer1 asks for it, so redrawing
		// without layer1 1 drops a grab.
		isGrabbed = false;
		layer1Sprite.enabled = false;
		if (layer1 == 1) {
			Grab(true);
		}
		// Freeze runs after Grab so the ice can clear the movement flags that Grab may have set.
		if (layer2 > 0 && layer2 < 4) {
			Freeze(layer2);
		}
	}
	
	/// <summary>
	/// Passes the current ice strength, so a redraw keeps the ice. Layer1 is 0 or 2, so any grab is
	/// removed.
	/// </summary>
	public void ChangeToPowerUP(byte type, int pwrID, bool toPowerup) {
		if (toPowerup) {
			ChangeToBall (curCol, curRow, type, 2, frozen, pwrID);
		} else {
			ChangeToBall (curCol, curRow, type, 0, frozen, pwrID);
		}
	}
	
	public void ChangeToPowerUP(int pwrID, bool toPowerup) {
		if (toPowerup) {
			ChangeToBall (curCol, curRow, colorID, 2, frozen, pwrID);
		} else {
			ChangeToBall (curCol, curRow, colorID, 0, frozen, pwrID);
		}
	}
	
	public void ChangeToPowerUP(bool toPowerup) {
		if (toPowerup) {
			ChangeToBall (curCol, curRow, colorID, 2, frozen, powerUpID);
		} else {
			ChangeToBall (curCol, curRow, colorID, 0, frozen, powerUpID);
		}
	}
	
	/// <summary>
	/// Only marks the cell as environment. The sprite stays off until one of the Put methods fills
	/// it.
	/// </summary>
	public void ChangeToEnvironment(int col, int row, int style) {									// Environment change
		isEnvironment = true;
		isMovable = false;
		isSelectable = false;
		envUsed = false;
		envAround = 0;
		envStyle = style;
		osnovniOblik.enabled = false;
	}
	
	public void ChangeToObstacle(int col, int row, int style, byte strength, byte layer2) { 					// Obstacle change
		curCol = col;
		curRow = row;
		obstacle = strength;
		switch (style) {
			case 1:
				// Strength starts at 1: strength n uses obstacleStyle1[n - 1].
				osnovniOblik.sprite = obstacleStyle1[obstacle - 1];
				break;
			default:
				osnovniOblik.sprite = obstacleStyle1[obstacle - 1];
				break;
		}
		mainCell.transform.localPosition = new Vector3(0, 0 , environmentHeight);
		osnovniOblik.enabled = true;
		if (layer2 > 0 && layer2 < 4) {
			Freeze(layer2);
		}
	}
	
	public void ChangeToCrate(int col, int row, byte strength, byte layer2) { 								// Crate change
		curCol = col;
		curRow = row;
		crate = strength;
		// Crate strength 1 uses otherSprites[6].
		osnovniOblik.sprite = otherSprites[5 + crate];
		mainCell.transform.localPosition = new Vector3(0, 0 , environmentHeight);
		osnovniOblik.enabled = true;
		if (layer2 > 0 && layer2 < 4) {
			Freeze(layer2);
		}
	}
	
	public void ChangeToKey(int col, int row, byte layer2) { 												// Key change
		curCol = col;
		curRow = row;
		isMovable = true;
		isKey = true;
		osnovniOblik.sprite = otherSprites [1];
		mainCell.transform.localPosition = new Vector3(0, 0 , regularHeight);
		osnovniOblik.enabled = true;
		if (layer2 > 0 && layer2 < 4) {
			Freeze(layer2);
		}
	}
	
	public void ChangeToGem(int col, int row, byte layer2) { 												// Gem change
		curCol = col;
		curRow = row;
		isMovable = true;
		isGem = true;
		osnovniOblik.sprite = otherSprites [3];
		mainCell.transform.localPosition = new Vector3(0, 0 , regularHeight);
		osnovniOblik.enabled = true;
		if (layer2 > 0 && layer2 < 4) {
			Freeze(layer2);
		}
	}
	
	public void ChangeToBomb(int col, int row, byte layer2) { 											// Bomb change
		curCol = col;
		curRow = row;
		isMovable = true;
		isBomb = true;
		osnovniOblik.sprite = otherSprites [9];	
		mainCell.transform.localPosition = new Vector3(0, 0 , regularHeight);
		osnovniOblik.enabled = true;
		if (layer2 > 0 && layer2 < 4) {
			Freeze(layer2);
		}
	}
	
	public void ChangeToZub(int col, int row, byte layer2) { 											// Zub change
		curCol = col;
		curRow = row;
		isMovable = true;
		isSelectable = false;
		isChangeable = false;
		// colorID 0 makes Freeze(0) restore only movement, through its key/zub/gem/bomb branch.
		colorID = 0;
		isZub = true;
		osnovniOblik.sprite = otherSprites [10];	
		mainCell.transform.localPosition = new Vector3(0, 0 , regularHeight);
		osnovniOblik.enabled = true;
		if (layer2 > 0 && layer2 < 4) {
			Freeze(layer2);
		}
	}
	
	/// <summary>
	/// Mobs never move, and Freeze(0) does not make them movable again, because colorID is 0 and no
	/// other flag matches.
	/// </summary>
	public void ChangeToMob(int col, int row, byte layer2) { 												// Mob change
		curCol = col;
		curRow = row;
		isMovable = false;
		isSelectable = false;
		isChangeable = false;
		isPowerUp = false;
		canBeFirst = false;
		colorID = 0;
		isMob = true;
		osnovniOblik.sprite = otherSprites [11];
		mainCell.transform.localPosition = new Vector3(0, 0 , regularHeight);
		osnovniOblik.enabled = true;
		layer1Sprite.enabled = false;
		if (layer2 > 0 && layer2 < 4) {
			Freeze(layer2);
		}
	}
	
	public void ChangeCell(int col, int row) { 																// Change Coords
		curCol = col;
		curRow = row;
	}
	
	public void ChangeToDesease(int col, int row) { 														// Desease Change
		curCol = col;
		curRow = row;
		isMovable = false;
		isSelectable = false;
		isChangeable = false;
		colorID = 0;
		isDesease = true;
		osnovniOblik.sprite = otherSprites [12];
		mainCell.transform.localPosition = new Vector3(0, 0 , regularHeight);
		osnovniOblik.enabled = true;
		layer1Sprite.enabled = false;
	}

	public void ChangeToVolcano(int col, int row) {  
		curCol = col;
		curRow = row;
		isMovable = false;
		isSelectable = false;
		isChangeable = false;
		colorID = 0;
		isVolcano = true;
		volcanoStunned = 0;
		osnovniOblik.sprite = otherSprites [13];
		mainCell.transform.localPosition = new Vector3(0, 0 , regularHeight);
		osnovniOblik.enabled = true;
	}

	/// <summary>
	/// otherSprites 13 is the normal volcano and 14 the stunned one. Only the sprite changes here.
	/// </summary>
	public void StunVolcano(bool stun) {
		if (stun) {
			AudioCenter.instance.PlaySFX(13);
			osnovniOblik.sprite = otherSprites [14];
		} else {
			osnovniOblik.sprite = otherSprites [13];
		}
	}
	
	public void ChangeToSideCell(int col, int row, int style, byte strength) {
		curCol = col;
		curRow = row;
		isMovable = false;
		isSelectable = false;
		isChangeable = false;
		sideCell = strength;
		sideStyle = style;
		switch (style) {
		case 1:
			// Side sprites are paired like the balls: 2 * strength is normal and the index before
			// it is highlighted. Strength 2 uses 4, or 3 when lit.
			osnovniOblik.sprite = sideCellsStyle1[2 * sideCell];
			break;
		default:
			osnovniOblik.sprite = sideCellsStyle1[2 * sideCell];
			break;
		}
		mainCell.transform.localPosition = new Vector3(0, 0 , sideWallHeight);
		// Even-numbered rows turn by 90° and odd rows are not turned. Rotate adds to the current
		// rotation, so this relies on ResetCell having cleared it.
		mainCell.transform.Rotate (0 ,0 , (row+1) % 2 * 90);
		osnovniOblik.enabled = true;
	}

	public void HighlightSideCell(bool hilite) {
		if (hilite) {
			mainCell.transform.localPosition = new Vector3(0, 0 , highlightHeight);
			switch (sideStyle){
			case 1: 
				osnovniOblik.sprite = sideCellsStyle1[2 * sideCell - 1];
				break;
			default:
				osnovniOblik.sprite = sideCellsStyle1[2 * sideCell - 1];
				break;
			}
		} else {
			mainCell.transform.localPosition = new Vector3(0, 0 , sideWallHeight);
			switch (sideStyle){
				case 1:  
					osnovniOblik.sprite = sideCellsStyle1[2*sideCell];
					break; 
				default: 
					osnovniOblik.sprite = sideCellsStyle1[2*sideCell]; 
					break;
			}
		}
	}
	
	/// <summary>
	/// Strength 0 removes the ice and rebuilds the flags from the grab and power-up state. Any
	/// other strength blocks moving, selecting and changing.
	/// </summary>
	public void Freeze (byte strength) {										// Frezze change
		frozen = strength;
		if (strength == 0){												// If not frozen
			if(colorID > 0 && !isGrabbed) {
				isMovable = true;
				isSelectable = true;
				if(!isPowerUp) {
					isChangeable = true;
				}
			} else if( colorID > 0 && isGrabbed) {
				isMovable = false;
				isSelectable = true;
				if(!isPowerUp) {
					isChangeable = false;
				}
			} else if(isKey || isZub || isGem || isBomb) {
				isMovable = true;
			}
			layer2Sprite.enabled = false;
		} else {
			isMovable = false;
			isChangeable = false;
			isSelectable = false;
			// Ice strength 1 uses otherSprites[15]. Index 14 is the stunned volcano.
			layer2Sprite.sprite = otherSprites[14 + frozen];
			layer2Sprite.enabled = true;
		}
	}
	
	public void FlingDesease(bool fling) {										// Desease change
		if (fling) {
			layer2Sprite.sprite = otherSprites[12];
			layer2Sprite.enabled = true;
		} else {
			// Puts the overlay back at its resting depth before it is hidden.
			layer2Sprite.transform.localPosition = new Vector3(0, 0, -0.8f);
			layer2Sprite.enabled = false;
		}
	}
	
	public void Grab (bool shouldGrab) {										// Grabbed
		if (shouldGrab) {
			isMovable = false;
			isChangeable = false;
			isGrabbed = true;
			layer1Sprite.sprite = otherSprites [4];
			layer1Sprite.enabled = true;
		} else {
			isMovable = true;
			isGrabbed = false;
			if(!isPowerUp) {
				isChangeable = true;
			}
			layer1Sprite.enabled = false;
		}
	}

	/// <summary>
	/// Stores the endpoints and plays the fall sound once. transitTime is the lerp fraction,
	/// clamped by Vector3.Lerp to 0..1.
	/// </summary>
	public void Padaj(Vector3 oldPos, Vector3 newPos, float transitTime) {		// Lerp position falling
		oldPosition = oldPos;
		newPosition = newPos;
		thisObject.transform.localPosition = Vector3.Lerp (oldPosition, newPosition, transitTime);
		AudioCenter.instance.PlaySFX(0, 0.9f, 1.3f);
	}
	
	/// <summary>
	/// Moves along the endpoints stored by the call above, without sound.
	/// </summary>
	public void Padaj(float transitTime) {										// Lerp position falling
		thisObject.transform.localPosition = Vector3.Lerp (oldPosition, newPosition, transitTime);
	}
	
	/// <summary>
	/// With both endpoints equal, later Padaj(t) calls keep the cell in place. The main cell keeps
	/// its depth but loses any x/y offset, such as a medium tree's corner shift.
	/// </summary>
	public void Spawn(Vector3 spawnPosition) {									// Reset position
		oldPosition = spawnPosition;
		newPosition = spawnPosition;
		thisObject.transform.localPosition = spawnPosition;
		Vector3 newZStart = mainCell.transform.localPosition;
		newZStart.x = 0;
		newZStart.y = 0;
		mainCell.transform.localPosition = newZStart;
	}
	
	public void HighlightSprite (bool select) {									// Hover & Selected sprite
		// Only a cell that is not yet highlighted is lifted, so the select animation does not
		// restart.
		if (select && !isHighlight) {											// (Not being highlighted) But needs to be picked up from elsewher 
			mainCell.transform.localPosition = new Vector3(0, 0 , highlightHeight);
			isHighlight = true;
			if (colorID > 0) {
				// Keys and gems have the same pairs: 0/1 for the key and 2/3 for the gem,
				// highlighted first.
				osnovniOblik.sprite = usedSprites [spriteIndex - 1];				
			} else if (isKey) {
				osnovniOblik.sprite = otherSprites [0];
			} else if (isGem) {
				osnovniOblik.sprite = otherSprites [2];
			}
			animacije.Play ("ElementsSelect");
		} else if (isHighlight) {												// (Wheater it should be unhighlighted)
			// On release, a ball returns to the raised depth if it matches the chosen color.
			if (colorID == activeColor) {
				mainCell.transform.localPosition = new Vector3(0, 0 , activeHeight);
			} else {
				mainCell.transform.localPosition = new Vector3(0, 0 , regularHeight);
			}

			isHighlight = false;
			if (colorID > 0) {
				osnovniOblik.sprite = usedSprites [spriteIndex];				
			} else if (isKey) {
				osnovniOblik.sprite = otherSprites [1];
			} else if (isGem) {
				osnovniOblik.sprite = otherSprites [3];
			}
			animacije.Play ("ElementsFall_2");
		}
	}

	public void HighlightOther (bool select) {																// For side cell decorations
		// Moves the depth only when the state changes. Side decorations keep their sprite.
		if(select != isHighlight) { 
			isHighlight = select;
			mainCell.transform.localPosition = select? new Vector3(0, 0 , highlightHeight):new Vector3(0, 0 , regularHeight); 
		}
	}



	public void AddedToChain() {																			// Path collecting visual
		inChain = true;
		HighlightSprite (true);
	}
	
	public void RemovedFromChain() {																		// Path lose visual
		inChain = false;
		HighlightSprite (false);
	}

	/// <summary>
	/// Saves the color and power-up before the change so ConvertBack can restore them. The
	/// coordinates record which converter did the change.
	/// </summary>
	public void ConvertToColor(byte color, int col, int row) {
		isConverted = true;
		converterCol = col;
		converterRow = row;
		oldColorID = colorID;
		oldPowerUpID = powerUpID;
		// toPowerup is false, so layer1 is 0 and the cell is drawn as a plain ball of the new
		// color.
		ChangeToPowerUP (color, 1, false);
	}

	public void ConvertBack(int col, int row) {
		// Only the converter that did the change can undo it.
		if (converterCol == col && converterRow == row) {
			isConverted = false;
			ChangeToPowerUP (oldColorID, oldPowerUpID, false);
		}
	}

	public IEnumerator Wobble(float inTime) {												// Hint visual
		if (inTime > 0) {
			// The delay grows with inTime: inTime 3 with hintDelays 0.1 waits 0.3 s.
			yield return new WaitForSeconds(inTime * hintDelays);
		}
		animacije.Play("ElementsFall_2");
	}

	public void Fallen() {																			// Falling visual
			// The int version of Random.Range leaves out the max, so this picks 1, 2 or 3.
			int randomAnim= Random.Range(1,4);
			switch (randomAnim) {
			case 1:
				animacije.Play ("ElementsFall_1");
				break;
			case 2:
				animacije.Play ("ElementsFall_2");
				break;
			case 3:
				animacije.Play ("ElementsFall_3");
				break;
			default:
				animacije.Play ("ElementsFall_1");
				break;
			}
			AudioCenter.instance.PlaySFX(1, 0.9f, 1.4f);
	}
	
	public void StartFlying() {																				// Flight animation (OLD)
		animacije.Play ("ElementsGo");
	}
	
	public void StartJumping() {																			// Jump animation (OLD)
		animacije.Play ("ElementJumpIn");
	}
	
	public void StopAnimation() {																			// Animations Reset flag
		animacije.Stop ();
	}
	
	public void PutBigTree() {																				// Prefill cells with random tree sprite
		envUsed = true;
		// x and y get the same random scale. z stays 1 so the depth offsets are not changed.
		Vector3 newScaleTree = Vector3.one * Random.Range(bigTreeScaleMin, bigTreeScaleMax);
		newScaleTree.z = 1;
		mainCell.transform.localScale = newScaleTree;
		mainCell.transform.localPosition = new Vector3(0, 0 , environmentHeight);
		switch(envStyle){
			case 1: 
				// Random.Range(0, Length) never reaches Length, but the array needs at least one
				// sprite.
				osnovniOblik.sprite = environmentStyle1[Random.Range(0 , environmentStyle1.Length)];
				break;
			default:
				osnovniOblik.sprite = environmentStyle1[Random.Range(0 , environmentStyle1.Length)];
				break;
		}
		osnovniOblik.enabled = true;
	}
	
	public void PutMedTree() {
		envUsed = true;
		Vector3 newScaleTree = Vector3.one * Random.Range(medTreeScaleMin, medTreeScaleMax); 
		newScaleTree.z = 1;
		mainCell.transform.localScale = newScaleTree;
		// Moves the tree from the center into a corner by cornerDist on both axes.
		mainCell.transform.localPosition = new Vector3(cornerDist, cornerDist , environmentHeight);
		switch(envStyle){
			case 1: 
				osnovniOblik.sprite = environmentStyle1[Random.Range(0 , environmentStyle1.Length)];
				break;
			default:
				osnovniOblik.sprite = environmentStyle1[Random.Range(0 , environmentStyle1.Length)];
				break;
		}
		osnovniOblik.enabled = true;
	}
	
	public void PutVertHedge() {
		envUsed = true;
		mainCell.transform.localScale = Vector3.one;
		mainCell.transform.localPosition = new Vector3(0, 0 , environmentHeight);
		switch(envStyle){
			case 1: 
				osnovniOblik.sprite = verticalHedgeStyle1[Random.Range(0 , verticalHedgeStyle1.Length)];
				break;
			default:
				osnovniOblik.sprite = verticalHedgeStyle1[Random.Range(0 , verticalHedgeStyle1.Length)];
				break;
		}
		osnovniOblik.enabled = true;
	}
	
	public void PutHorHedge() {
		envUsed = true;
		mainCell.transform.localScale = Vector3.one;
		mainCell.transform.localPosition = new Vector3(0, 0 , environmentHeight);
		// Turns a vertical hedge sprite to lie horizontally. This adds to any rotation left from
		// before.
		mainCell.transform.Rotate (0 ,0 , 90);
		switch(envStyle){
		case 1: 
			osnovniOblik.sprite = verticalHedgeStyle1[Random.Range(0 , verticalHedgeStyle1.Length)];
			break;
		default:
			osnovniOblik.sprite = verticalHedgeStyle1[Random.Range(0 , verticalHedgeStyle1.Length)];
			break;
		}
		osnovniOblik.enabled = true;
	}
	
	public void PutShrub() {
		envUsed = true;
		mainCell.transform.localScale = Vector3.one;
		mainCell.transform.localPosition = new Vector3(0, 0 , environmentHeight);
		switch(envStyle){
			case 1: 
				osnovniOblik.sprite = environmentStyle1[Random.Range(0 , environmentStyle1.Length)];
				break;
			default:
				osnovniOblik.sprite = environmentStyle1[Random.Range(0 , environmentStyle1.Length)];
				break;
		}
		osnovniOblik.enabled = true;
	}
	
	public void ChosenColor(byte chosenColor) {
		activeColor = chosenColor;
		// Order of priority: highlight or path first, then the chosen color, then the default
		// depth. Only selectable cells rise for the chosen color.
		if (isHighlight || inChain) {
			mainCell.transform.localPosition = new Vector3(0, 0 , highlightHeight);
		} else if (activeColor == colorID && isSelectable) {
			mainCell.transform.localPosition = new Vector3(0, 0 , activeHeight);
		} else {
			mainCell.transform.localPosition = new Vector3(0, 0 , regularHeight);
		}
	}
	
	/// <summary>
	/// Cells without ice, or with strength 1 ice while chainPassing is set, need 1 bomb. A grab not
	/// in the path adds 1, and heavier ice adds 1. Ice 2 on a grabbed cell outside the path needs
	/// 3.
	/// </summary>
	public void PrepareForBombs() {
		bombsAffect = 0;
		allreadyProcessed = false;
		if (frozen == 0 || (frozen == 1 && chainPassing > 0)) {
			if (!isGrabbed || inChain) {
				bombsNeeded=1;
			} else {
				bombsNeeded=2;
			}
		} else {
			if (!isGrabbed || inChain) {
				bombsNeeded=2;
			} else {
				bombsNeeded=3;
			}
		}
	}
	
	public void ResourceFalling() { 																	// Falling visual
		animacije.Play ("ElementsPickUp");
	}
}
