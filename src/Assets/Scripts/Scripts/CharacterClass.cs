/*
 * Plain data types shared by the game: a character's level and per-level stat arrays, board cell
 * coordinates with progress and reward flags, chain links that can swap contents, timed board
 * events, a path follower for objects flying through up to five points, and environment cells.
 * None of these types uses another; only FlyingStuff relies on Unity's Vector3.
 */
using UnityEngine;

[System.Serializable]
public class CharacterClass{

	public string fileName;
	public int colorID;
	public int powerUpID;
	public int[] charDamage;
	public int[] charEvo1;
	public int[] charEvo2;
	public int charLvl;
	public bool charUnlocked;
	public int charMaxLvl;

	public CharacterClass(){
		new CharacterClass (0);
	}

	/// <summary>
	/// Each array gets maksLvl + 1 entries so it can be indexed by level from 0 to maksLvl
	/// directly; maksLvl 10 gives 11 entries, while charMaxLvl keeps 10. colorID, powerUpID and
	/// charLvl all start at 1.
	/// </summary>
	public CharacterClass(int maksLvl){
		charMaxLvl = maksLvl;
		maksLvl++;
		charDamage = new int[maksLvl];
		charEvo1 = new int[maksLvl];
		charEvo2 = new int[maksLvl];
		charUnlocked = false;
		colorID = powerUpID = charLvl = 1;
	}
}

public class MovingCells{

	public int x;
	public int y;
	public float percent;
	public bool isReward;

	public MovingCells(){
		new MovingCells (0, 0, 0, false);
	}

	public MovingCells(int xx, int yy){
		x = xx;
		y = yy;
		percent = 0;
		isReward = false;
	}

	public MovingCells(int xx, int yy, float perc){
		x = xx;
		y = yy;
		percent = perc;
		isReward = false;
	}

	public MovingCells(int xx, int yy, float perc, bool reward){
		x = xx;
		y = yy;
		percent = perc;
		isReward = reward;
	}
}

public class Chain{

	public int x;
	public int y;
	public bool hasBomb;

	public Chain(){
		new Chain (0, 0);
	}

	public Chain(int xx, int yy){
		x = xx;
		y = yy;
		hasBomb = false;
	}

	public Chain(int xx, int yy, bool bomb){
		x = xx;
		y = yy;
		hasBomb = bomb;
	}

	/// <summary>
	/// Swaps all three fields in place, so anything holding a reference to either Chain sees the
	/// new values; swapping a Chain with itself leaves it unchanged.
	/// </summary>
	public void Exchange(Chain otherChain){
		int tempX = otherChain.x;
		int tempY = otherChain.y;
		bool tempB = otherChain.hasBomb;

		otherChain.x = this.x;
		otherChain.y = this.y;
		otherChain.hasBomb = this.hasBomb;

		this.x = tempX;
		this.y = tempY;
		this.hasBomb = tempB;
	}

}

public class EventPlanner{
	public int x;
	public int y;
	public float counter;
	public bool explosion;
	public int colorId;
	// for bomb explosion
	public EventPlanner(int col, int row, float count, bool isExplosion){
		x = col;
		y = row;
		counter = count;
		explosion = isExplosion;
		colorId = 0;
	}
	// for regular jewell color and destination
	public EventPlanner(int col, int row, float count, int color){
		x = col;
		y = row;
		counter = count;
		colorId = color;
		explosion = false;
	}
}

public class FlyingStuff{
	public int curentPoint;//0-4
	public byte internalCounter;//0-5
	public int x;
	public int y;
	public bool isFinished;
	public int eventNumber;

	//gde su gume , curve
	public Vector3[] positions = new Vector3[5];
	//vreme proleteno odredjene kurve
	public float[] counters = new float[5];
	//distance od tacke ka tacki
	public float[] distance = new float[5];

	/// <summary>
	/// Slot 0 holds the start point and internalCounter moves to 1, so AddPoint fills slots 1 to 4;
	/// curentPoint starts at 1, the end of the first segment.
	/// </summary>
	public FlyingStuff(int col, int row, Vector3 firstPosition){
		x = col;
		y = row;
		curentPoint = 1;
		internalCounter = 0;
		for(int i=0;i<5;i++){
			positions [i] = Vector3.zero;
			counters [i] = 0f;
			distance [i] = 0f;
		}
		positions[0] = firstPosition;

		internalCounter++;
		isFinished = false;
	}

	/// <summary>
	/// Counter and distance start equal. ContinueAlongPath counts the counter down and keeps
	/// distance as the divisor. Returns false once the start point plus four added points fill all
	/// five slots.
	/// </summary>
	public bool AddPoint(Vector3 pos, float dist){
		if(internalCounter < 5){
			positions [internalCounter] = pos;
			counters [internalCounter] = dist;
			distance [internalCounter] = dist;

			internalCounter++;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Subtracts dT from the current segment's timer. While it stays positive, the ratio
	/// counter/distance falls from 1 to 0, moving the result from the previous point to the current
	/// one. When it runs out, the method moves to the next point and returns the point just
	/// reached. For example, a start point plus two added points gives internalCounter 3. After the
	/// first segment it is 2, and after the second it is 1, which sets isFinished.
	/// </summary>
	public Vector3 ContinueAlongPath(float dT){
		if (internalCounter > 0) {
			counters [curentPoint] -= dT;
			if (counters [curentPoint] <= 0) {
				curentPoint++;
				internalCounter--;
				if (internalCounter  < 2) {
					isFinished = true;
				}
				return positions [curentPoint-1];
			} else {
				return Vector3.Lerp (positions [curentPoint], positions [curentPoint-1], counters[curentPoint]/distance[curentPoint]);
			}
		} else {
			return new Vector3 (50f, 50f, 0f);
		}
	}

	/// <summary>
	/// Share of the current segment still left: 1 when the segment starts and 0 on arrival.
	/// </summary>
	public float Percent(){
		return counters [curentPoint] / distance [curentPoint];
	}


}

public class EnvCell{
	public int x;
	public int y;
	public bool usedCell;
	public EnvCell(){
		new EnvCell (0, 0);
	}

	public EnvCell(int xx, int yy){
		x = xx;
		y = yy;
		usedCell = false;
	}
	public EnvCell(int xx, int yy, bool used){
		x = xx;
		y = yy;
		usedCell = used;
	}

}
