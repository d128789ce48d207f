/*
 * One grid cell of the level editor, holding a code character and an Image for each layer. Dropped
 * balls, hotkeys pressed while hovering with nothing dragged, and ChangeCell all write layer codes
 * and then call ValidateDrop. ValidateDrop clears layers that cannot coexist with layer 1, shows
 * or hides the layer images and picks their sprites from usedSprites. Hovering highlights the cell
 * when the dragged ball is accepted, and exiting restores the saved color.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelEditorCellScript : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// A ball is accepted by a cell of the same kind; EDGE cells also accept balls whose type
    /// starts with 'N' or 'E'.
    /// </summary>
    public enum Cell
    {
        MAIN,
        SIDE,
        EDGE,
        NONE
    };

    public Cell typeOfCell;
    /// <summary>
    /// Awake sets layer 1 to 'N' and layers 2 to 4 to '0'. On layers 2 to 4, '0' hides the image.
    /// </summary>
    public char[] layers = new char[5];

    /// <summary>
    /// ValidateDrop indexes this table as follows: 0 to 20 for layer 1 on non-side cells, 21 and 22
    /// for layer 2, 23 to 25 for layer 3, 26 for layer 4, and 27 to 29 for layer 1 on side cells.
    /// It therefore needs at least 30 entries.
    /// </summary>
    public Sprite[] usedSprites;

    public Image[] imgLayers = new Image[5];

    Image parentImage;

    /// <summary>
    /// This is the color restored on pointer exit. It is refreshed after each change, so the exit
    /// keeps the new look.
    /// </summary>
    private Color oldColor;

    public Color highlightColor;

    public Color visibleColor;
    public Color invisibleColor;

    /// <summary>
    /// Set only when the pointer enters with nothing dragged; it enables the hotkeys in Update.
    /// </summary>
    private bool enterEmpty;

	// Use this for initialization
	void Awake () 
    {
        parentImage = GetComponent<Image> ();

        for (int i = 2; i < 5; i++)
        {
            layers[i] = '0';
        }

        // On non-side cells, ValidateDrop hides the layer 1 image for 'N' and clears layers 2 and
        // 3.
        layers[1] = 'N';
	}

    public void OnDrop(PointerEventData eventData)
    {
        LevelEditorBallScript ballInfo = eventData.pointerDrag.GetComponent<LevelEditorBallScript> ();

        // The ball's layer indexes both imgLayers and layers, and only the first character of its
        // type is stored.
        if (EvaluateEvent(ballInfo))
        {
            imgLayers[ballInfo.layer].sprite = ballInfo.ballSprite;

            layers[ballInfo.layer] = ballInfo.type[0];

            ValidateDrop();


            // Saving the validated color makes pointer exit keep that color rather than restore
            // the pre-drop one.
            oldColor = parentImage.color;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        oldColor = parentImage.color;

        if (eventData.pointerDrag != null)
        {
            LevelEditorBallScript ballData = eventData.pointerDrag.GetComponent<LevelEditorBallScript>();

            if (EvaluateEvent(ballData))
            {
                parentImage.color = highlightColor;
            }
        }
        else
        {
            enterEmpty = true;
            parentImage.color = highlightColor;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        enterEmpty = false;
        parentImage.color = oldColor;
    }

    bool EvaluateEvent(LevelEditorBallScript incomingBall)
    {
        if (incomingBall != null)
        {
            // For example, a SIDE ball on a SIDE cell passes, while a MAIN ball whose type starts
            // with 'E' passes only on a MAIN or EDGE cell.
            if (typeOfCell == incomingBall.ballType || 
                (typeOfCell == Cell.EDGE && (incomingBall.type[0] == 'N' || incomingBall.type[0] == 'E'))
               )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Layer 1 is corrected first because it decides which of layers 2 to 4 survive, and their
    /// images are toggled only after that.
    /// </summary>
    public void ValidateDrop()
    {
        // Side cells keep only '1', '2' or '4' on layer 1; any other code becomes '0', which hides
        // the image further down.
        if (typeOfCell == Cell.SIDE && layers[1] != '1' && layers[1] != '2' && layers[1] != '4')
        {
            layers[1] = '0';
        }

        imgLayers[1].enabled = true;

        if (typeOfCell != Cell.SIDE)
        {
            parentImage.color = visibleColor;

            // Layer 2 survives only under the digit codes '0' to '5'; for example, 'C' clears it.
            if (layers[1] != '0' && layers[1] != '1' && layers[1] != '2' && layers[1] != '3' && layers[1] != '4' && layers[1] != '5')
            {
                layers[2] = '0';
            }

            // Layer 4 is cleared under C, Y, X, W, V or E, and always on EDGE cells.
            if (layers[1] == 'C' || layers[1] == 'Y' || layers[1] == 'X' || layers[1] == 'W' || layers[1] == 'V' || layers[1] == 'E' ||
                typeOfCell == Cell.EDGE)
            {
                layers[4] = '0';
            }

            if (layers[1] == 'M' || layers[1] == 'D' || layers[1] == 'V' || layers[1] == 'E' || layers[1] == 'N')
            {
                layers[3] = '0';
            }


            // Example: layer 1 'C' on a MAIN cell with layers 2 to 4 all '1' leaves layer 2 '0',
            // layer 3 '1' and layer 4 '0', so only image 3 stays visible.
            for (int i = 2; i < 5; i++)
            {
                if (layers[i] == '0')
                {
                    imgLayers[i].enabled = false;
                }
                else
                {
                    imgLayers[i].enabled = true;
                }
            }

            if (layers[1] == 'N')
            {
                imgLayers[1].enabled = false;
            }
            // 'E' on layer 1 tints the cell with invisibleColor instead of visibleColor.
            if (layers[1] == 'E')
            {
                parentImage.color = invisibleColor;
            }
        }
        else
        {
            parentImage.color = invisibleColor;

            if (layers[1] == '0')
            {
                imgLayers[1].enabled = false;
            }
        }

        if (typeOfCell != Cell.SIDE)
        {
            // 'N' has no case here, so its sprite is left unchanged while its image stays hidden.
            switch (layers[1])
            {
                case '0':
                    imgLayers[1].sprite = usedSprites[0];
                    break;
                case '1':
                    imgLayers[1].sprite = usedSprites[ 1];
                    break;
                case '2':
                    imgLayers[1].sprite = usedSprites[ 2];
                    break;
                case '3':
                    imgLayers[1].sprite = usedSprites[ 3];
                    break;
                case '4':
                    imgLayers[1].sprite = usedSprites[ 4];
                    break;
                case '5':
                    imgLayers[1].sprite =  usedSprites[ 5];
                    break;
                case 'E':
                    imgLayers[1].sprite =  usedSprites[ 6];
                    break;
                case 'O':
                    imgLayers[1].sprite =  usedSprites[ 7];
                    break;
                case 'P':
                    imgLayers[1].sprite =  usedSprites[ 8];
                    break;
                case 'Q':
                    imgLayers[1].sprite =  usedSprites[ 9];
                    break;
                case 'C':
                    imgLayers[1].sprite =  usedSprites[ 10];
                    break;
                case 'Y':
                    imgLayers[1].sprite =  usedSprites[ 11];
                    break;
                case 'X':
                    imgLayers[1].sprite =  usedSprites[ 12];
                    break;
                case 'W':
                    imgLayers[1].sprite =  usedSprites[ 13];
                    break;
                case 'G':
                    imgLayers[1].sprite =  usedSprites[ 14];
                    break;
                case 'K':
                    imgLayers[1].sprite =  usedSprites[ 15];
                    break;
                case 'B':
                    imgLayers[1].sprite =  usedSprites[ 16];
                    break;
                case 'Z':
                    imgLayers[1].sprite =  usedSprites[ 17];
                    break;
                case 'D':
                    imgLayers[1].sprite =  usedSprites[ 18];
                    break;
                case 'V':
                    imgLayers[1].sprite =  usedSprites[ 19];
                    break;
                case 'M':
                    imgLayers[1].sprite =  usedSprites[ 20];
                    break;
                default:
                    break;
            }

            // Codes with no case, including '0', keep the previous sprite; those layers are hidden
            // only when the code is '0'.
            switch (layers[2])
            {
                case '1':
                    imgLayers[2].sprite =  usedSprites[ 21];
                    break;
                case '2':
                    imgLayers[2].sprite =  usedSprites[ 22];
                    break;
                default:
                    break;
            }

            switch (layers[3])
            {
                case '1':
                    imgLayers[3].sprite =  usedSprites[ 23];
                    break;
                case '2':
                    imgLayers[3].sprite =  usedSprites[ 24];
                    break;
                case '3':
                    imgLayers[3].sprite =  usedSprites[ 25];
                    break;
                default:
                    break;
            }

            switch (layers[4])
            {
                case '1':
                    imgLayers[4].sprite =  usedSprites[ 26];
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Side cells map '4', '2' and '1' to sprites 27, 28 and 29. '0' keeps its old sprite
            // but is hidden.
            switch (layers[1])
            {
                case '4':
                    imgLayers[1].sprite = usedSprites[27];
                    break;
                case '2':
                    imgLayers[1].sprite = usedSprites[28];
                    break;
                case '1':
                    imgLayers[1].sprite = usedSprites[29];
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// If several keys are released in the same frame, they are applied in the order checked, so
    /// the last layer 1 key wins.
    /// </summary>
    void Update()
    {
        if (enterEmpty)
        {
            if (Input.GetKeyUp(KeyCode.Alpha0))
            {
                KeyPressed('0');
            }
            if (Input.GetKeyUp(KeyCode.Alpha1))
            {
                KeyPressed('1');
            }
            if (Input.GetKeyUp(KeyCode.Alpha2))
            {
                KeyPressed('2');
            }
            if (Input.GetKeyUp(KeyCode.Alpha3))
            {
                KeyPressed('3');
            }
            if (Input.GetKeyUp(KeyCode.Alpha4))
            {
                KeyPressed('4');
            }
            if (Input.GetKeyUp(KeyCode.Alpha5))
            {
                KeyPressed('5');
            }
			if (Input.GetKeyUp(KeyCode.E))
			{
				KeyPressed('E');
			}
			if (Input.GetKeyUp(KeyCode.O))
			{
				KeyPressed('O');
			}
			if (Input.GetKeyUp(KeyCode.P))
			{
				KeyPressed('P');
			}
			if (Input.GetKeyUp(KeyCode.Q))
			{
				KeyPressed('Q');
			}
			if (Input.GetKeyUp(KeyCode.C))
			{
				KeyPressed('C');
			}
			if (Input.GetKeyUp(KeyCode.Y))
			{
				KeyPressed('Y');
			}
			if (Input.GetKeyUp(KeyCode.X))
			{
				KeyPressed('X');
			}
			if (Input.GetKeyUp(KeyCode.W))
			{
				KeyPressed('W');
			}
			if (Input.GetKeyUp(KeyCode.G))
			{
				KeyPressed('G');
			}
			if (Input.GetKeyUp(KeyCode.K))
			{
				KeyPressed('K');
			}
			if (Input.GetKeyUp(KeyCode.B))
			{
				KeyPressed('B');
			}
			if (Input.GetKeyUp(KeyCode.Z))
			{
				KeyPressed('Z');
			}
			if (Input.GetKeyUp(KeyCode.D))
			{
				KeyPressed('D');
			}
			if (Input.GetKeyUp(KeyCode.V))
			{
				KeyPressed('V');
			}
			if (Input.GetKeyUp(KeyCode.M))
			{
				KeyPressed('M');
			}
            if (Input.GetKeyUp(KeyCode.F))
            {
                KeyPressed('F');
            }
            if (Input.GetKeyUp(KeyCode.N))
            {
                KeyPressed('N');
            }
        }
    }

    /// <summary>
    /// 'F' cycles layer 3 through '0', '1', '2', '3' and back to '0', and any other value also
    /// resets to '0'. Any other key replaces layer 1. ValidateDrop may then clear layer 3 again,
    /// for example under layer 1 'M'.
    /// </summary>
    void KeyPressed(char key)
    {
        if (key == 'F')
        {
            if (layers[3] == '0')
            {
                layers[3] = '1';
            }
            else if (layers[3] == '1')
            {
                layers[3] = '2';
            }
            else if (layers[3] == '2')
            {
                layers[3] = '3';
            }
            else
            {
                layers[3] = '0';
            }
        }
        else
        {
            layers[1] = key;
        }

        ValidateDrop();

        oldColor = parentImage.color;
    }

    /// <summary>
    /// Writes layers 1 to 4 directly and runs the same normalisation, so incompatible codes passed
    /// in are cleared.
    /// </summary>
    public void ChangeCell(char l1, char l2, char l3, char l4)
    {
        layers[1] = l1;
        layers[2] = l2;
        layers[3] = l3;
        layers[4] = l4;
        ValidateDrop();
    }
}
