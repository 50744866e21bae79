/*
 * Grants one free crystal for each CrystalGrowTime of unscaled time, up to CrystalFreeTotalCount.
 * Leftover time carries forward by moving growStartTime ahead. Remainder gives the fraction toward
 * the next crystal, and it is 1 when the count is full. The state is static, so every instance
 * shares it.
 */
using UnityEngine;

/// <summary>
/// add one crystal when the time is out
/// </summary>
public class AddCrystal : MonoBehaviour {
	
	private static bool isGrowing = false;
	private static float growStartTime;
	public static float Remainder;

    /// <summary>
    /// update the game state
    /// </summary>
	void FixedUpdate () {
	    if (GamePlayerProfile.CrystalCount >= GamePlayerProfile.CrystalFreeTotalCount) {
		    isGrowing = false;
			Remainder = 1.0f;
		    return;
		}

        if (!isGrowing) { 
		    growStartTime = Time.fixedUnscaledTime;
		}
		isGrowing = true;

        if (isGrowing) {
		    float elapsedTime = Time.fixedUnscaledTime - growStartTime;
            if (elapsedTime < 0) {
                elapsedTime = 0;
            }
		    int growCrystalCount = Mathf.FloorToInt(elapsedTime / GamePlayerProfile.CrystalGrowTime);
			
		    if (growCrystalCount > 0) {
                // Example: with a grow time of 60 and 130 seconds elapsed, 2 crystals are added
                // and the start moves 120 seconds ahead, so Remainder is 10 / 60, about 0.17.
                growStartTime += growCrystalCount * GamePlayerProfile.CrystalGrowTime;
                GamePlayerProfile.CrystalCount += growCrystalCount;
				if (GamePlayerProfile.CrystalCount > GamePlayerProfile.CrystalFreeTotalCount) 
					GamePlayerProfile.CrystalCount = GamePlayerProfile.CrystalFreeTotalCount;
		    }
		    
			Remainder = elapsedTime % GamePlayerProfile.CrystalGrowTime;
			Remainder /= GamePlayerProfile.CrystalGrowTime;
		}	
	}
}
