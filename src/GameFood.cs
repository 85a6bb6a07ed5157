/*
 * Holds the list of food items.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameFood  {
	public List<FoodInfo> foods = new List<FoodInfo>();
}
