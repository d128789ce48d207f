using UnityEngine;
using DG.Tweening;

public class EmptyCellScript : MonoBehaviour {

	//current owner
	[HideInInspector]
	public int curRow;
	[HideInInspector]
	public int curCol;
	//for notice trigger
	public CircleCollider2D touchCircleTriger;
	public BoxCollider2D touchBoxTriger;

	//components & reward components
	public SpriteRenderer bombMarker;
	public GameObject rewardHolder;
	public SpriteRenderer rewardIcon;
	public SpriteRenderer rewardText;

	//particle to spawn
	public Transform particleHolder;

	//particles
	public ParticleSystem particleCollect;//alernative particle for add to element bar
	public ParticleSystem particleGetElement;//when the jewel reached proper element bar
	public ParticleSystem particleCoruptKill;//kill the coruption
	public ParticleSystem particleHitMark;//when a bomb is exploted
	public ParticleSystem particleGetResource;//when collecting resources
	public ParticleSystem particleKill;//when an enemy is killed
	public ParticleSystem particleOilClean;//cleaning of the oil
	public ParticleSystem particleGiftLessen;//for lessening the gift box
	public ParticleSystem particleGiftOpen;//for opening gift box
	public ParticleSystem particleCorruptSpawn;//for appearing of the corupption in storgae stage
	public ParticleSystem particleRemoveObstacle;// hammer
	public ParticleSystem particleRemoveIce;//ice breakes

	public Sprite[] numberSprites;
	public Sprite[] rewards;

	//oil presence
	public SpriteRenderer oilSprite;
	public Sprite[] oilSprites;

	//playfield gradient
	public SpriteRenderer playFieldHolder;
	public Sprite[] playFieldSprites;

	public Color[] checkerColor;

	//checker for chosing proper sprit for playfield
	[HideInInspector]
	public int playFieldAround;
	//condition for drop effect
	[HideInInspector]
	public bool isMoving;
	//condition for collect if it's just found
	[HideInInspector]
	public bool isFound;
	//is cell empty , part of playfield
	[HideInInspector]
	public bool isEmpty;
	//wobble when collecting
	[HideInInspector]
	public bool shouldWobble;
	//presence of oil
	[HideInInspector]
	public bool oilPresent;
	//environmental cel
	[HideInInspector]
	public bool isEnvironment;
	//number of neighbours around
	public int oilAround;
	// for the change of the number
	public int oldOilAround;

	//playfield look and position
	private byte[] chooseSprite = new byte[]{
		0,1,1,2,1,3,2,4,1,2,3,4,2,4,4,5,
		0,1,1,6,1,3,2,7,1,2,3,8,2,4,4,9,
		0,1,1,2,1,3,6,8,1,2,3,4,2,4,7,9,
		0,1,1,6,1,3,6,10,1,2,3,8,2,4,7,11,

		0,1,1,2,1,3,2,4,1,2,3,4,6,7,8,9,
		0,1,1,6,1,3,2,7,1,2,3,8,6,7,8,12,
		0,1,1,2,1,3,6,8,1,2,3,4,6,7,10,11,
		0,1,1,6,1,3,6,10,1,2,3,8,6,7,10,13,

		0,1,1,2,1,3,2,4,1,6,3,7,2,8,4,9,
		0,1,1,6,1,3,2,7,1,6,3,10,2,8,4,11,
		0,1,1,2,1,3,6,8,1,6,3,7,2,8,7,12,
		0,1,1,6,1,3,6,10,1,6,3,10,2,8,7,13,

		0,1,1,2,1,3,2,4,1,6,3,7,6,10,8,11,
		0,1,1,6,1,3,2,7,1,6,3,10,6,10,8,13,
		0,1,1,2,1,3,6,8,1,6,3,7,6,10,10,13,
		0,1,1,6,1,3,6,10,1,6,3,10,6,10,10,14
	};

	private byte[] chooseAngle = new byte[]{
		0,0,3,0,2,0,3,0,1,1,1,1,2,2,3,0,
		0,0,3,0,2,0,3,0,1,1,1,0,2,2,3,0,
		0,0,3,0,2,0,3,3,1,1,1,1,2,2,3,3,
		0,0,3,0,2,0,3,0,1,1,1,0,2,2,3,0,

		0,0,3,0,2,0,3,0,1,1,1,1,2,2,2,2,
		0,0,3,0,2,0,3,0,1,1,1,0,2,2,2,0,
		0,0,3,0,2,0,3,3,1,1,1,1,2,2,3,3,
		0,0,3,0,2,0,3,0,1,1,1,0,2,2,3,0,

		0,0,3,0,2,0,3,0,1,1,1,1,2,1,3,1,
		0,0,3,0,2,0,3,0,1,1,1,1,2,1,3,1,
		0,0,3,0,2,0,3,3,1,1,1,1,2,1,3,1,
		0,0,3,0,2,0,3,0,1,1,1,1,2,1,3,1,

		0,0,3,0,2,0,3,0,1,1,1,1,2,2,2,2,
		0,0,3,0,2,0,3,0,1,1,1,1,2,2,2,2,
		0,0,3,0,2,0,3,3,1,1,1,1,2,2,3,3,
		0,0,3,0,2,0,3,0,1,1,1,1,2,2,3,0
	};


	//sets the position of the tile on the board (int) Pozicije polja
	public void SetPosition(int col, int row){
		curCol = col;
		curRow = row;
	}

	//sets the text on a reward tile (int)
	public void SetRewardText(int rewardID, int amount){
		rewardIcon.sprite = rewards[rewardID];
		// amount indexes numberSprites directly and must be less than its length.
		rewardText.sprite = numberSprites[amount];
		rewardHolder.SetActive (true);
	}


	/// <summary>
	/// oilAround indexes oilSprites and must stay within its length.
	/// </summary>
	public void UpdateOil(){
		if (oilPresent) {
			oilSprite.enabled = true;
			oilSprite.sprite = oilSprites [oilAround];
		} else {
			oilSprite.enabled = false;
		}
	}

	//callback for neighbour
	public void NeighbourChanged(int change){
		// The neighbour count changes even with no oil here, so the right sprite is ready once oil
		// appears. change is negative when a neighbour loses oil.
		oilAround += change;
		if (oilPresent) {
			oilSprite.sprite = oilSprites [oilAround];
		}
	}

	public void CleanOil(){
		// Each effect spawns a copy of its particle prefab at particleHolder and adds
		// ParticleSystemAutoDestroy to it.
		ParticleSystem particle = Instantiate (particleOilClean);
		particle.gameObject.AddComponent (typeof(ParticleSystemAutoDestroy));
		particle.transform.position = particleHolder.position;

		oilPresent = false;
		oilSprite.enabled = false;
	}

	//switch to appropriate sprite depending on the neighbouring cells
	public void UpdateField(){
		// The sprite is still chosen for environment cells; it is only hidden.
		playFieldHolder.enabled = !isEnvironment;
		playFieldHolder.sprite = playFieldSprites [chooseSprite [playFieldAround]];
		// Rotate adds to the current rotation, so this assumes the holder starts unrotated. Each
		// angle step is 90 degrees.
		playFieldHolder.transform.Rotate (0, 0, 90 * (chooseAngle [playFieldAround]));

		// Integer division pairs up diagonals. With 2 colours, col+row 0–1 uses colour 0 and 2–3
		// uses colour 1.
		playFieldHolder.color = checkerColor [((curCol + curRow) / 2) % checkerColor.Length];
	}

	//spawns when you collect a regular tile
	public void CollectEffect(){
		ParticleSystem particle = Instantiate (particleCollect);
		particle.gameObject.AddComponent (typeof(ParticleSystemAutoDestroy));
		particle.transform.position = particleHolder.position;
	}
	//when a regular tile reaches it's destination(such as 1,2,3, etc.)
	public void GetElementEffect(){
		ParticleSystem particle = Instantiate (particleGetElement);
		particle.gameObject.AddComponent (typeof(ParticleSystemAutoDestroy));
		particle.transform.position = particleHolder.position;
	}


	public void CoruptKillEffect(){
		ParticleSystem particle = Instantiate (particleCoruptKill);
		particle.gameObject.AddComponent (typeof(ParticleSystemAutoDestroy));
		particle.transform.position = particleHolder.position;

		//decision in the class that created poof

	}

	//when you collect a reward tile
	public void ResourceEffect(){
		ParticleSystem particle = Instantiate (particleGetResource);
		particle.gameObject.AddComponent (typeof(ParticleSystemAutoDestroy));
		particle.transform.position = particleHolder.position;
	}

	//when the bomb explodes
	public void ExplodeEffect(){
		ParticleSystem particle = Instantiate (particleHitMark);
		particle.gameObject.AddComponent (typeof(ParticleSystemAutoDestroy));
		particle.transform.position = particleHolder.position;

		//sfx explode manage when aoe effect starts
	}

	public void KillEffect(){
		ParticleSystem particle = Instantiate (particleKill);
		particle.gameObject.AddComponent (typeof(ParticleSystemAutoDestroy));
		particle.transform.position = particleHolder.position;
		//sfx killed enemy with effect pluse element particle
	}

	public void LessenGift(){
		ParticleSystem particle = Instantiate (particleGiftLessen);
		particle.gameObject.AddComponent (typeof(ParticleSystemAutoDestroy));
		particle.transform.position = particleHolder.position;
	}

	public void OpenGift(){
		ParticleSystem particle = Instantiate (particleGiftOpen);
		particle.gameObject.AddComponent (typeof(ParticleSystemAutoDestroy));
		particle.transform.position = particleHolder.position;
	}

	public void CorruptSpawn(){
		ParticleSystem particle = Instantiate (particleCorruptSpawn);
		particle.gameObject.AddComponent (typeof(ParticleSystemAutoDestroy));
		particle.transform.position = particleHolder.position;
	}

	public void RemoveObstacle(){
		ParticleSystem particle = Instantiate (particleRemoveObstacle);
		particle.gameObject.AddComponent (typeof(ParticleSystemAutoDestroy));
		particle.transform.position = particleHolder.position;
	}

	public void RemoveIce(){
		ParticleSystem particle = Instantiate (particleRemoveIce);
		particle.gameObject.AddComponent (typeof(ParticleSystemAutoDestroy));
		particle.transform.position = particleHolder.position;
	}

}//CALSS
